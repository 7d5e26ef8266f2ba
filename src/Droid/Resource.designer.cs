#pragma warning disable 1591

namespace RenroFen.Droid {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
    public partial class Resource {
        static Resource() {
            Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        
        public partial class Id {
            
            // aapt resource value: 0x7f0900a6
            public const int mainLogo = 2131296422;
            
            // aapt resource value: 0x7f090163
            public const int toolbar = 2131296611;
            
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Id() {
            }
        }
        
        public partial class Layout {
            
            // aapt resource value: 0x7f0c0068
            public const int Toolbar = 2131492968;
            
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Layout() {
            }
        }
        
        public partial class Style {
            
            // aapt resource value: 0x7f1100e5
            public const int MainTheme = 2131820773;
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			// aapt resource value: 0x7f120000
			public const int image_share_filepaths = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int standalone_badge = 2131886081;
			
			// aapt resource value: 0x7f120002
			public const int standalone_badge_gravity_bottom_end = 2131886082;
			
			// aapt resource value: 0x7f120003
			public const int standalone_badge_gravity_bottom_start = 2131886083;
			
			// aapt resource value: 0x7f120004
			public const int standalone_badge_gravity_top_start = 2131886084;
			
			// aapt resource value: 0x7f120005
			public const int standalone_badge_offset = 2131886085;
			
			// aapt resource value: 0x7f120006
			public const int xamarin_essentials_fileprovider_file_paths = 2131886086;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
    }
}
#pragma warning restore 1591
