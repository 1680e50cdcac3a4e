/*
 * Builds the header row of a grid. Each title becomes a padded ContentView holding a
 * primary-colored label on white, placed in row 0 across one or more columns.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Model.Annotations;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public static class TableHelper
    {
        /// <summary>
        /// Creates a textual header for content page tables
        /// </summary>
        /// <param name="grid">Target grid</param>
        /// <param name="titles">All the columns names</param>
        /// <param name="position">(Optional) column span of each title</param>
        public static void CreateHeader(this Grid grid, string[] titles, [CanBeNull] int[] position = null)
        {
            //Contador de vuelta de elementos en lista
            var i = 0;

            // column is the next free column; each title takes columnSpan columns starting there.
            var column = 0;
            foreach (var t in titles)
            {
                // For example, titles A, B, C with position 2, 1, 1 put A over columns 0 and 1, B
                // in column 2 and C in column 3. position needs at least one entry per title.
                var columnSpan = position != null ? position[i] : 1;

                // Children.Add takes left, right, top and bottom, with right and bottom exclusive,
                // so each view covers columns column through column + columnSpan - 1 of row 0.
                grid.Children.Add(
                      CreateLabelTitle(
                          t,
                          TextAlignment.Start,
                          false,
                              UIHelper.GetPrimaryColor(),
                              Color.White,
                              null,
                              12),
                          column,
                          column + columnSpan,
                          0,
                          1);
                column += columnSpan;
                i++;
            }
        }

        private static ContentView CreateLabelTitle(
            string text,
            TextAlignment textAlignment,
            bool bold = false,
            Color? textColor = null,
            Color? bgColor = null,
            TapGestureRecognizer gesture = null,
            int fontSize = 11)
        {
            var label = UIHelper.CreateLabel(
                text,
                textAlignment,
                bold,
                textColor,
                gestureRecognizer: null,
                fontSize: 12,
                verticalTextAlignment: TextAlignment.Center);

            // This overwrites the size given to UIHelper.CreateLabel, so the fontSize argument
            // decides the final size; CreateHeader passes 12.
            label.FontSize = fontSize;

            // The ContentView wrapper carries the background color and gesture, and adds
            // horizontal padding of 4 around the label.
            var view = new ContentView
            {
                Padding = new Thickness(4, 0),
                Content = label,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            if (bgColor != null)
            {
                view.BackgroundColor = (Color)bgColor;
            }

            if (gesture != null)
            {
                view.GestureRecognizers.Add(gesture);
            }

            return view;
        }
    }
}
