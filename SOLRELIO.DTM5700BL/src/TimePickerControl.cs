/*
 * Edits a time of day through a single text box that holds hh:mm:ss text. Text that parses sets
 * the SelectedTime dependency property. Each change of that property writes the formatted time
 * back to the box, raises PropertyChanged and raises the bubbling TimeSelectedChanged routed
 * event. Text that does not parse leaves the property as it was.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using SOLRELIO.Common.WPF;

namespace SOLRELIO.DTM5700BL
{
    /// <summary>
    /// Picks a time of day (TimeControl's picker): the time is typed as hh:mm:ss into its text box. A text that is
    /// not a time leaves SelectedTime unchanged. A change of SelectedTime raises PropertyChanged and the routed
    /// TimeSelectedChanged event.
    /// </summary>
    public class TimePickerControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The colons are escaped, so hh, mm and ss are the only fields, and hh accepts 00 to 23
        /// only.
        /// </summary>
        private const string TimeFormat = "hh\\:mm\\:ss";

        public static readonly DependencyProperty SelectedTimeProperty =
            DependencyProperty.Register("SelectedTime", typeof(TimeSpan), typeof(TimePickerControl),
                new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedTimeChanged));

        public static readonly RoutedEvent TimeSelectedChangedEvent =
            EventManager.RegisterRoutedEvent("TimeSelectedChanged", RoutingStrategy.Bubble,
                typeof(TimeSelectedChangedEventHandler), typeof(TimePickerControl));

        private readonly TextBox _TimeText = new TextBox();

        public event PropertyChangedEventHandler PropertyChanged;

        public event TimeSelectedChangedEventHandler TimeSelectedChanged
        {
            add { AddHandler(TimeSelectedChangedEvent, value); }
            remove { RemoveHandler(TimeSelectedChangedEvent, value); }
        }

        public TimePickerControl()
        {
            // The text is set before the handler is attached, so the starting 00:00:00 matches the
            // default Zero without being parsed.
            _TimeText.Text = TimeSpan.Zero.ToString(TimeFormat, CultureInfo.InvariantCulture);
            _TimeText.TextChanged += OnTimeTextChanged;
            Content = _TimeText;
        }

        /// <summary>
        /// The time of day shown; values of a day or more are taken modulo one day.
        /// </summary>
        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            // Example: 25:30:00 is stored as 01:30:00. A binding or a direct SetValue call stores
            // its value without this wrap.
            set { SetValue(SelectedTimeProperty, new TimeSpan(value.Ticks % TimeSpan.TicksPerDay)); }
        }

        private void OnTimeTextChanged(object sender, TextChangedEventArgs e)
        {
            TimeSpan time;
            // Partial or malformed text such as 1:2 fails the exact parse and is ignored, so
            // typing can pass through invalid text without changing the time.
            if (TimeSpan.TryParseExact(_TimeText.Text, TimeFormat, CultureInfo.InvariantCulture, out time))
            {
                SelectedTime = time;
            }
        }

        private static void OnSelectedTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimePickerControl picker = (TimePickerControl)d;
            TimeSpan newTime = (TimeSpan)e.NewValue;
            string text = newTime.ToString(TimeFormat, CultureInfo.InvariantCulture);
            // The text is rewritten only when it differs, so a value parsed from the box does not
            // write its own text back and raise TextChanged again.
            if (picker._TimeText.Text != text)
            {
                picker._TimeText.Text = text;
            }

            PropertyChangedEventHandler handler = picker.PropertyChanged;
            if (handler != null)
            {
                handler(picker, new PropertyChangedEventArgs("SelectedTime"));
            }
            // Carries both the old and the new time.
            picker.RaiseEvent(new TimeSelectedChangedRoutedEventArgs(TimeSelectedChangedEvent, (TimeSpan)e.OldValue, newTime));
        }
    }
}
