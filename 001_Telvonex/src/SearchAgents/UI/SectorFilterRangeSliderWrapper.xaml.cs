/*
 * Wraps two overlapping WPF sliders and two text boxes into one editor for a
 * DoubleRangeFilterValue whose range may be inverted. The filter value is the single source of
 * truth: slider moves, track clicks, text edits and the invert link all go through
 * UpdateFilterValue, and the filter's Changed event calls UpdateUI, which pushes the stored Low
 * and High back into the controls. The isUpdatingUI flag stops that push from being written back
 * to the filter again. The isEditingTextbox flag pauses the push briefly while the user types.
 * Init must run after FilterValue is assigned, and Close must run to detach both subscriptions.
 */
namespace Telvonex.SearchAgents.UI
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    using Telvonex.OptimizerCommon.Tracking;

    using VideoOS.Platform;
    using VideoOS.Platform.Client;
    using VideoOS.Platform.Messaging;
    using VideoOS.Platform.Search;
    using VideoOS.Platform.Search.FilterValues;

    using Telvonex.SearchAgents.Filters;

    /// <summary>
    /// Interaction logic for SectorFilterRangeSliderWrapper.xaml
    /// </summary>
    public partial class SectorFilterRangeSliderWrapper : SearchFilterEditControl
    {
        /// <summary>
        /// Pixel width of the full track, captured on load and on each resize; all bar and text positions scale
        /// slider values against it, so it stays zero until the control has loaded.
        /// </summary>
        private double fullSliderWidth;

        /// <summary>
        /// True only while UpdateUI assigns slider values and text, so the ValueChanged and
        /// TextChanged handlers ignore those programmatic changes instead of writing them back to
        /// the filter.
        /// </summary>
        private bool isUpdatingUI;

        /// <summary>
        /// While true, UpdateUI returns at once; it is set by a successful text edit and cleared
        /// one second later.
        /// </summary>
        private bool isEditingTextbox;

        /// <summary>
        /// Registration token returned by RegisterReceiver in Init, kept so Close can unregister
        /// the theme handler.
        /// </summary>
        private object themeChangedReceiver;

        public SectorFilterRangeSliderWrapper(SectorFilterConfiguration config)
        {
            this.InitializeComponent();
            this.HighSlider.Minimum = config.Minimum;
            this.HighSlider.Maximum = config.Maximum;

            this.LowSlider.Minimum = config.Minimum;
            this.LowSlider.Maximum = config.Maximum;
            // Number of steps between the bounds, e.g. Minimum 0, Maximum 360, StepSize 10 gives
            // 36.
            int amountSteps = (int)((config.Maximum - config.Minimum) / config.StepSize);
            this.HighSlider.Interval = this.LowSlider.Interval = 1;
            this.HighSlider.Ticks = new DoubleCollection(amountSteps - 1);
            this.LowSlider.Ticks = new DoubleCollection(amountSteps - 1);
            this.HighSlider.TickPlacement = this.LowSlider.TickPlacement = System.Windows.Controls.Primitives.TickPlacement.TopLeft;
            // TickFrequency together with IsSnapToTickEnabled makes both thumbs stop only on
            // multiples of StepSize, and UpdateFilterValue reads TickFrequency to round values.
            this.HighSlider.TickFrequency = this.LowSlider.TickFrequency = config.StepSize;
            this.HighSlider.IsSnapToTickEnabled = this.LowSlider.IsSnapToTickEnabled = true;

            ClientControl.Instance.RegisterUIControlForAutoTheming(this.InvertLinkLabel);
            // UpdateTheme runs here so the brushes exist before the XAML bindings first read them.
            this.UpdateTheme();

            this.Loaded += this.RangeSlider_Loaded;
            // Binding to itself lets the XAML resolve InRangeColor and OutOfRangeColor from this
            // control.
            this.DataContext = this;
        }

        public SolidColorBrush InRangeColor { get; private set; }

        public SolidColorBrush OutOfRangeColor { get; private set; }

        public override void Init()
        {
            this.themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(
                this.ThemeChangedIndicationHandler,
                new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            this.FilterValue.Changed += this.FilterValue_Changed;
        }

        public override void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(this.themeChangedReceiver);
            this.FilterValue.Changed -= this.FilterValue_Changed;
        }

        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            try
            {
                this.UpdateTheme();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

            return null;
        }

        private void UpdateTheme()
        {
            if (ClientControl.Instance.Theme.ThemeType == ThemeType.Dark)
            {
                this.InRangeColor = new SolidColorBrush(Color.FromArgb(255, 0xFF, 0xFF, 0xFF));
                this.OutOfRangeColor = new SolidColorBrush(Color.FromArgb(255, 0x4A, 0x4A, 0x4A));
            }
            else
            {
                this.InRangeColor = new SolidColorBrush(Color.FromArgb(255, 0x00, 0x00, 0x00));
                this.OutOfRangeColor = new SolidColorBrush(Color.FromArgb(255, 0xBB, 0xBB, 0xBB));
            }
        }

        /// <summary>
        /// Handlers are attached only after loading, because the bar and text layout need the
        /// track's real width; hooking them earlier would position elements against a zero width.
        /// </summary>
        private void RangeSlider_Loaded(object sender, RoutedEventArgs e)
        {
            this.SliderBarGrid.MouseDown += this.SliderBarGrid_MouseDown;
            this.LowSlider.ValueChanged += this.Slider_ValueChanged;
            this.HighSlider.ValueChanged += this.Slider_ValueChanged;
            this.TextBoxLeft.TextChanged += this.TextBox_OnTextChanged;
            this.TextBoxRight.TextChanged += this.TextBox_OnTextChanged;
            this.CenterSliderBar.SizeChanged += this.CenterSliderBar_SizeChanged;
            this.fullSliderWidth = this.CenterSliderBar.ActualWidth;
            this.UpdateUI();
        }

        private void CenterSliderBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.fullSliderWidth = this.CenterSliderBar.ActualWidth;
            this.UpdateUI();
        }

        private void FilterValue_Changed(object sender, EventArgs e)
        {
            this.UpdateUI();
        }

        /// <summary>
        /// The order matters here: slider values are set first, then the bars and text boxes are
        /// laid out from those values. Nothing is assigned to the sliders when FilterValue is not a
        /// DoubleRangeFilterValue.
        /// </summary>
        private void UpdateUI()
        {
            if (this.isEditingTextbox)
            {
                return;
            }

            this.isUpdatingUI = true;

            DoubleRangeFilterValue filterValue = this.FilterValue as DoubleRangeFilterValue;
            if (filterValue != null)
            {
                this.HighSlider.Value = filterValue.High;
                this.LowSlider.Value = filterValue.Low;
            }

            this.UpdateSliderBar();

            this.UpdateTextBoxes();

            this.isUpdatingUI = false;
        }

        /// <summary>
        /// Rounds each bound toward zero onto the tick grid. For example, with TickFrequency 5, a
        /// low of 12.7 gives 12.7 % 5 = 2.7, so 10 is stored. Setting the properties raises the
        /// filter's Changed event, which redraws the control through UpdateUI.
        /// </summary>
        private void UpdateFilterValue(double low, double high)
        {
            DoubleRangeFilterValue filterValue = this.FilterValue as DoubleRangeFilterValue;
            if (filterValue != null)
            {
                filterValue.Low = low - (low % this.LowSlider.TickFrequency);
                filterValue.High = high - (high % this.HighSlider.TickFrequency);
            }
        }

        /// <summary>
        /// The left box always shows whichever thumb sits further left, so after inversion it shows
        /// High rather than Low.
        /// </summary>
        private void UpdateTextBoxes()
        {
            bool isLowSliderBehind = this.HighSlider.Value < this.LowSlider.Value;
            double frontSliderValue = isLowSliderBehind ? this.HighSlider.Value : this.LowSlider.Value;
            double backSliderValue = isLowSliderBehind ? this.LowSlider.Value : this.HighSlider.Value;
            double frontSliderPos = isLowSliderBehind ? this.GetHighSliderPos() : this.GetLowSliderPos();
            double backSliderPos = isLowSliderBehind ? this.GetLowSliderPos() : this.GetHighSliderPos();

            this.TextBoxLeft.Text = frontSliderValue.ToString(CultureInfo.InvariantCulture);
            this.TextBoxRight.Text = backSliderValue.ToString(CultureInfo.InvariantCulture);

            double textBoxWidth = this.TextBoxRight.DesiredSize.Width;
            double borderWidth = this.BorderTextGrid.DesiredSize.Width;
            const int Margin = 4;

            // [text][    ][   ][text]
            double leftWidth = Math.Max(0, frontSliderPos - (textBoxWidth / 2));
            // The left column starts half a box before the front thumb and is capped so that two
            // boxes plus the margin still fit. For example, with the thumb at 100 px and a 40 px
            // box, the width is 80.
            leftWidth = Math.Min(leftWidth, borderWidth - (2 * textBoxWidth) - Margin);
            double middleWidth = Math.Min(backSliderPos - (textBoxWidth / 2), borderWidth - textBoxWidth - Margin);

            this.BorderTextGrid.ColumnDefinitions[0].MinWidth = leftWidth;
            // The middle column takes the remaining distance to the back thumb and never goes
            // below zero.
            this.BorderTextGrid.ColumnDefinitions[1].MinWidth = Math.Max(0, middleWidth - leftWidth);
        }

        /// <summary>
        /// With High at or above Low, one middle bar spans Low to High. For example, with a 300 px
        /// track, Maximum 360, Low 90 and High 180, the bar is 300 × (0.5 − 0.25) = 75 px wide and
        /// starts at 75 px. When the range is inverted, two bars cover the track from the start to
        /// High and from Low to the end.
        /// </summary>
        private void UpdateSliderBar()
        {
            if (this.HighSlider.Value >= this.LowSlider.Value)
            {
                this.UpperSliderBar.Visibility = this.LowerSliderBar.Visibility = Visibility.Hidden;
                this.MiddleSliderBar.Visibility = Visibility.Visible;

                this.MiddleSliderBar.Width = this.fullSliderWidth * ((this.HighSlider.Value / this.HighSlider.Maximum) - (this.LowSlider.Value / this.LowSlider.Maximum));
                this.MiddleSliderBar.Margin = new Thickness(this.fullSliderWidth * (this.LowSlider.Value / this.LowSlider.Maximum), 0, 0, 0);
            }
            else
            {
                this.UpperSliderBar.Visibility = this.LowerSliderBar.Visibility = Visibility.Visible;
                this.MiddleSliderBar.Visibility = Visibility.Hidden;

                this.LowerSliderBar.Width = this.GetHighSliderPos();
                this.UpperSliderBar.Width = this.fullSliderWidth - this.GetLowSliderPos();
            }
        }

        private double GetLowSliderPos()
        {
            return this.fullSliderWidth * (this.LowSlider.Value / this.LowSlider.Maximum);
        }

        private double GetHighSliderPos()
        {
            return this.fullSliderWidth * (this.HighSlider.Value / this.HighSlider.Maximum);
        }

        /// <summary>
        /// Writing High as Low and Low as High swaps the range between its normal and its wrapped
        /// form.
        /// </summary>
        private void InvertLinkLabel_OnClick(object sender, RoutedEventArgs e)
        {
            this.UpdateFilterValue(this.HighSlider.Value, this.LowSlider.Value);
        }

        /// <summary>
        /// Turns the click's x position into a slider value and moves the nearer thumb there. For
        /// example, a click at 150 px on a 300 px track with Maximum 360 gives 180. A tie moves the
        /// High thumb.
        /// </summary>
        private void SliderBarGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            double mousePos = Mouse.GetPosition(this.CenterSliderBar).X;

            // Find out which direction is closest
            double newValue = mousePos * this.LowSlider.Maximum / this.fullSliderWidth;
            double distance1 = Math.Abs(newValue - this.LowSlider.Value);
            double distance2 = Math.Abs(newValue - this.HighSlider.Value);
            if (distance1 < distance2)
            {
                this.UpdateFilterValue(newValue, this.HighSlider.Value);
            }
            else
            {
                this.UpdateFilterValue(this.LowSlider.Value, newValue);
            }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.isUpdatingUI)
            {
                return;
            }

            this.UpdateFilterValue(this.LowSlider.Value, this.HighSlider.Value);
        }

        /// <summary>
        /// Nothing happens until both boxes parse, and the values are written to the filter in the
        /// slider order the boxes show, so Low may be greater than High, which is an inverted range.
        /// </summary>
        private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.isUpdatingUI)
            {
                return;
            }
            
            double lowValue, highValue;
            if (double.TryParse(this.TextBoxLeft.Text, out lowValue) && double.TryParse(this.TextBoxRight.Text, out highValue))
            {
                // Keep isEditingTextbox true for a while, since the slider will update the textbox with a different presicion that the users value
                this.isEditingTextbox = true;
                // Keeps the current orientation: when the thumbs are inverted, the left box holds
                // High, so the parsed values are passed in swapped order.
                if (this.HighSlider.Value < this.LowSlider.Value)
                {
                    this.UpdateFilterValue(highValue, lowValue);
                }
                else
                {
                    this.UpdateFilterValue(lowValue, highValue);
                }

                // The continuation can run off the UI thread, so only the flag reset happens
                // there; the redraw is queued through the Dispatcher onto the control's thread.
                Task.Delay(1000).ContinueWith(a =>
                {
                    this.isEditingTextbox = false;

                    // Make sure the textbox has the same text that the user inserted
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.UpdateUI();
                    }));
                });
            }
        }
    }
}
