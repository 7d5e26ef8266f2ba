using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace RenroFen.Droid
{
    /// <summary>
    /// A toolbar item's icon with a count drawn in a filled circle over its top right corner.
    /// </summary>
    public class BadgeDrawable : Drawable
    {
        readonly Drawable icon;
        readonly string text;
        readonly Paint badgePaint = new Paint();
        readonly Paint textPaint = new Paint();

        BadgeDrawable(Drawable icon, string text, Color backgroundColor, Color textColor)
        {
            this.icon = icon;
            this.text = text;
            badgePaint.Color = backgroundColor;
            textPaint.Color = textColor;
        }

        public override void Draw(Canvas canvas)
        {
            if (icon != null)
            {
                icon.Bounds = Bounds;
                icon.Draw(canvas);
            }

            // The circle takes the top right quarter of the icon, the text is centred in it.
            float radius = Math.Min(Bounds.Width(), Bounds.Height()) / 4f;
            float centerX = Bounds.Right - radius;
            float centerY = Bounds.Top + radius;
            textPaint.TextSize = radius * 1.4f;
            canvas.DrawCircle(centerX, centerY, radius, badgePaint);
            canvas.DrawText(text, centerX - text.Length * textPaint.TextSize / 4, centerY + textPaint.TextSize / 3, textPaint);
        }

        /// <summary>
        /// Shows the text as the item's badge; a badge set before is replaced, the icon beneath it kept.
        /// </summary>
        public static void SetBadgeText(Context context, IMenuItem item, string text, Color backgroundColor, Color textColor)
        {
            var icon = item.Icon;
            if (icon is BadgeDrawable badge)
                icon = badge.icon;

            item.SetIcon(new BadgeDrawable(icon, text, backgroundColor, textColor) { Bounds = icon?.Bounds ?? new Rect(0, 0, 0, 0) });
        }
    }
}
