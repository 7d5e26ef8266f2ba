/*
 * Groups a flat menu list into consecutive pairs and pads an odd count with an empty item. Each
 * pair carries a command that, when tapped with a menu item, asks the RootPage to navigate to it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace RenroFen
{
    public class HomeMenu
    {
        public List<MenuItem> AllModels { get; set; }
        public ObservableCollection<ModelPair> ModelPairs { get; set; }

        public HomeMenu(List<MenuItem> allModels)
        {
            AllModels = allModels;
            ModelPairs = new ObservableCollection<ModelPair>();
            CreateModelPairs();
        }

        /// <summary>
        /// this just basically (Name1, Name2), (Name3, Name4), ... (etc.)
        ///</summary>
        void CreateModelPairs()
        {
            // Steps by two; five items yield (0,1), (2,3) and (4, empty).
            for (int i = 0; i < AllModels.Count; i += 2)
            {
                var first = AllModels[i];
                var second = i + 1 < AllModels.Count ? AllModels[i + 1] : null;

                ModelPairs.Add(new ModelPair(first, second));
            }
        }

        #region ModelPair Tuple

        public class ModelPair : Tuple<MenuItem, MenuItem>
        {
            ICommand tapCommand;

            /// <summary>
            /// A null second item is replaced by an untitled MenuItem, so Item2 is never null.
            /// </summary>
            public ModelPair(MenuItem item1, MenuItem item2)
                : base(item1, item2 ?? CreateEmptyModel())
            {
                tapCommand = new Command(OnTapped);
            }

            static MenuItem CreateEmptyModel()
            {
                return new MenuItem { Title = "" };
            }

            public ICommand TapCommand
            {
                get { return tapCommand; }
            }

            /// <summary>
            /// Casts the main page to RootPage, so this works only while a RootPage is shown, and
            /// the command parameter must be a MenuItem.
            /// </summary>
            void OnTapped(object menuItem)
            {
                RootPage root = (RootPage) Application.Current.MainPage;
                root.NavigateTo((MenuItem)menuItem);
            }
        }
        #endregion ModelPair Tuple
    }
}
