/*
 * Fits a TextBlock's text inside its parent Border by shrinking the font. On attach it listens for
 * text changes, size changes and reloads, and each of these triggers CalculateFontSize.
 * CalculateFontSize starts at MaxFontSize and steps down one point until CalculateIsTextTrimmed
 * reports that the wrapped text fits the Border's height, or until the size drops below
 * MinFontSize.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace Brivevex.Control
{
    /// <summary>
    /// Attach only to a TextBlock whose direct parent is a Border. Any other parent fails the cast
    /// in CalculateIsTextTrimmed. A missing parent throws a NullReferenceException, which
    /// CalculateFontSize swallows.
    /// </summary>
    class ScaleFontInsideBorderBehavior : Behavior<TextBlock>
    {


        public double MaxFontSize
        {
            get { return (double)this.GetValue(MaxFontSizeProperty); }
            set { this.SetValue(MaxFontSizeProperty, value); }
        }




        public double MinFontSize
        {
            get { return (double)this.GetValue(MinFontSizeProperty); }
            set { this.SetValue(MinFontSizeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for MaxFontSize.  This enables animation, styling, binding, etc...
        public static readonly System.Windows.DependencyProperty MaxFontSizeProperty =
            System.Windows.DependencyProperty.Register("MaxFontSize", typeof(double), typeof(ScaleFontInsideBorderBehavior), new PropertyMetadata(120.0));

        /// <summary>
        /// The defaults are 120 for the largest size and 4 for the smallest.
        /// </summary>
        public static readonly System.Windows.DependencyProperty MinFontSizeProperty =
           System.Windows.DependencyProperty.Register("MinFontSize", typeof(double), typeof(ScaleFontInsideBorderBehavior), new PropertyMetadata(4.0));





        protected override void OnAttached()
        {
            var textMessageChange = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            if (textMessageChange != null)
            {
                TextBlock textBlock = this.AssociatedObject;
                System.EventHandler textChanged = (s, e) => CalculateFontSize();
                textMessageChange.AddValueChanged(textBlock, textChanged);
                // The descriptor holds the block and this behavior until the handler is removed, so
                // it is removed when the block leaves the tree and added again when it returns.
                textBlock.Unloaded += (s, e) => textMessageChange.RemoveValueChanged(textBlock, textChanged);
                // Removing the handler first keeps a single registration when Loaded repeats
                // without an Unloaded in between; the size is then recomputed for the new layout.
                textBlock.Loaded += (s, e) =>
                {
                    textMessageChange.RemoveValueChanged(textBlock, textChanged);
                    textMessageChange.AddValueChanged(textBlock, textChanged);
                    CalculateFontSize();
                };
            }


            this.AssociatedObject.SizeChanged += (s, e) => CalculateFontSize();

            dummy.MaxWidth = AssociatedObject.MaxWidth;
            dummy.TextWrapping = AssociatedObject.TextWrapping;
        }



        readonly System.Windows.Controls.TextBlock dummy = new TextBlock();
        /// <summary>
        /// Example with the defaults: if the text first fits at 87, sizes 120 down to 87 are
        /// measured, which is 34 tries. If the text never fits, size 3 breaks the loop and FontSize
        /// stays at 4. Resetting to MaxFontSize on every call lets the text grow again when the
        /// Border gets bigger.
        /// </summary>
        private void CalculateFontSize()
        {
            if (AssociatedObject == null) return;
            try
            {
                double size = this.MaxFontSize;
                AssociatedObject.FontSize = size;
                while (CalculateIsTextTrimmed(AssociatedObject))
                {
                    size--;

                    if (size < MinFontSize)
                    {
                        break;
                    }
                    AssociatedObject.FontSize = size;
                }
            }
            catch (System.NullReferenceException)
            {
                //ignore
            }
        }










        bool CalculateIsTextTrimmed(System.Windows.Controls.TextBlock textBlock)
        {
            var typeFace = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            var formattedText = new FormattedText(
                textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeFace,
                textBlock.FontSize,
                textBlock.Foreground)
            { Trimming = TextTrimming.None };

            // The wrapping width is the Border's width minus the block's side margins. Before
            // layout this width is zero or less, and a fixed width of 20 is used instead.
            var widthViewPortParent = ((Border)textBlock.Parent).ActualWidth - textBlock.Margin.Left - textBlock.Margin.Right;


            if (widthViewPortParent <= 0)
            {
                System.Console.WriteLine("VALUE LESS THAN 0");
                formattedText.MaxTextWidth = 20;
            }
            else
            {
                formattedText.MaxTextWidth = widthViewPortParent;
            }



            // Example: a 400 by 200 Border with a margin of 10 gives a wrapping width of 380 and a
            // height limit of 180. The text is too big when its wrapped height exceeds that limit.
            return (formattedText.Height > ((Border)textBlock.Parent).ActualHeight - textBlock.Margin.Top - textBlock.Margin.Bottom);
        }

    }

}
