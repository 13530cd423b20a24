/*
 * A WPF control that shows a nullable SelectedDate in a templated text box and lets the user
 * change it through a drop-down popup with a calendar and time buttons. OnApplyTemplate first
 * tears down any earlier wiring through OnUnloaded, then OnLoaded looks up each template part that
 * is still null and attaches bindings, event handlers and RelayCommands that rewrite SelectedDate.
 * OnUnloaded and Dispose undo that wiring and reset _IsTemplateApplied, so a later OnLoaded has to
 * wait for the template again. The text box is bound two-way to SelectedDate through a converter
 * chosen by Mode, and a synchronizer mirrors BlackoutDates into the popup's Calendar only while
 * the popup is open.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;
using Zenlelio.WELVIREL.UI.Windows.Helpers.Exceptions;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Represents a control that allows the user to select a date and time or date or time.
    /// </summary>
    [SuppressMessage("Style", "VSTHRD010:Invoke single-threaded types on Main thread")]
    [TemplatePart(Name = "PART_TextBox", Type = typeof(System.Windows.Controls.TextBox))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(System.Windows.Controls.Primitives.Popup))]
    [TemplatePart(Name = "PART_AMButton1", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_AMButton2", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_PMButton1", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_PMButton2", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_HoursPreviousButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_HoursNextButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_MinutesPreviousButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_MinutesNextButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePart(Name = "PART_TimeSeparatorLabel", Type = typeof(UITextBlock))]
    public class UIDateTimePicker : Control, IDisposable
    {
        #region ---- Inner classes ----

        /// <summary>
        /// Takes two DateTimes and a button label and returns a boxed bool. A label that starts
        /// with an ASCII digit compares years, and any other label compares months. For example,
        /// 2024-03-05 and 2024-07-01 with label "2024" gives true because the years match, while
        /// the same dates with label "Mar" give false because month 3 differs from month 7.
        /// </summary>
        private class SelectedDateConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Any value count other than three, or a null array, returns Binding.DoNothing, so
                // the binding target keeps its current value.
                if (values == null || values.Length != 3)
                {
                    return Binding.DoNothing;
                }

                // The as-cast yields null for a label that is not a string, so a non-string label
                // and an empty string both end in DoNothing instead of an exception when the first
                // character is indexed.
                var stringButton = values[2] as string;
                if (!(values[0] is DateTime) || !(values[1] is DateTime) || stringButton == null || stringButton.Length == 0)
                {
                    return Binding.DoNothing;
                }

                // Only the first character is inspected, so a label such as "2nd" is treated as a
                // year button. The month branch compares only Month, so March of two different
                // years also gives true.
                return stringButton[0] >= '0' && stringButton[0] <= '9'
                    ? ((DateTime)values[0]).Year == ((DateTime)values[1]).Year
                    : ((DateTime)values[0]).Month == ((DateTime)values[1]).Month;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // The converter only works one way, so binding it two-way throws as soon as the
                // target pushes a value back.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Formats with the ShortDatePattern of the CurrentUICulture of the application
        /// dispatcher's thread. Both lambdas ignore their argument, and they depend on
        /// Application.Current being set when the base class calls them.
        /// </summary>
        private class DateFormatConverter : DateTimeToStringBase
        {
            #region Instance variables

            /// <summary>
            /// Created on the first read of Instance and shared by every picker afterwards.
            /// </summary>
            private static IValueConverter? _Instance;

            #endregion

            #region Constructor

            private DateFormatConverter()
                : base(
                    c => System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat.ShortDatePattern,
                    c => System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat)
            {
            }

            #endregion

            #region Public properties

            public static IValueConverter Instance => _Instance ??= new DateFormatConverter();

            #endregion
        }

        /// <summary>
        /// Same as the date converter, but it formats with ShortTimePattern, so only the time of
        /// SelectedDate appears in the text box.
        /// </summary>
        private class TimeFormatConverter : DateTimeToStringBase
        {
            #region Instance variables

            private static IValueConverter? _Instance;

            #endregion

            #region Constructor

            private TimeFormatConverter()
                : base(
                    c => System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat.ShortTimePattern,
                    c => System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat)
            {
            }

            #endregion

            #region Public properties

            public static IValueConverter Instance => _Instance ??= new TimeFormatConverter();

            #endregion
        }

        /// <summary>
        /// Joins ShortDatePattern, a single space and ShortTimePattern into one format string, so
        /// the text shows the date followed by the time.
        /// </summary>
        private class DateTimeFormatConverter : DateTimeToStringBase
        {
            #region Instance variables

            private static IValueConverter? _Instance;

            #endregion

            #region Constructor

            private DateTimeFormatConverter()
                : base(
                    c =>
                        $"{System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat.ShortDatePattern} " +
                        $"{System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat.ShortTimePattern}",
                    c => System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat)
            {
            }

            #endregion

            #region Public properties

            public static IValueConverter Instance => _Instance ??= new DateTimeFormatConverter();

            #endregion
        }

        /// <summary>
        /// Maps a value to the result of GetIsAm. In a 12-hour culture the result is true before
        /// noon and false otherwise. In a 24-hour culture the result is null.
        /// </summary>
        private class IsTimeAmConverterInt : IValueConverter
        {
            #region Instance variables

            private static IValueConverter? _Instance;

            #endregion

            #region Constructor

            private IsTimeAmConverterInt()
            {
            }

            #endregion

            #region Convert

            [SuppressMessage("Trimming", "IL2026")]
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // DependencyProperty.UnsetValue gives false. Any other value that is not a
                // DateTime becomes null through the as-cast, and GetIsAm(null) then returns false
                // in 12-hour mode and null in 24-hour mode.
                var isAm = value == DependencyProperty.UnsetValue ? false : GetIsAm(value as DateTime?);
                return isAm;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }

            #endregion

            #region Public properties

            public static IValueConverter Instance => _Instance ??= new IsTimeAmConverterInt();

            #endregion
        }

        /// <summary>
        /// Returns true when two DateTimes fall on the same calendar day, comparing Year and
        /// DayOfYear and ignoring time and Kind. For example, 2024-03-05 08:00 and 2024-03-05 23:59
        /// give true.
        /// </summary>
        private class IsTodayDateConverterInt : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                DateTime dt1, dt2;
                switch (values)
                {
                    // A null array or any length other than two leaves the binding target
                    // unchanged.
                    case null or { Length: not 2 }:
                        return Binding.DoNothing;

                    default:
                    {
                        // Each value is checked on its own, so one DateTime paired with a
                        // non-DateTime value still returns DoNothing.
                        if (values[0] is not DateTime dtTmp1)
                            return Binding.DoNothing;
                        dt1 = dtTmp1;
                        if (values[1] is not DateTime dtTmp2)
                            return Binding.DoNothing;
                        dt2 = dtTmp2;
                        break;
                    }
                }

                return dt1.Year == dt2.Year && dt1.DayOfYear == dt2.DayOfYear;
            }

            [SuppressMessage("Trimming", "IL2026")]
            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // The conversion only works one way.
                throw new NotSupportedException();
            }
        }

        #endregion

        #region Constants and fields

        /// <summary>
        /// These names must match the TemplatePart attributes and the names in the control
        /// template. GetTemplateChild&lt;T&gt; throws for a missing required part, while the second
        /// AM and PM buttons are optional.
        /// </summary>
        public const string TEXT_BOX_NAME = "PART_TextBox",
                            POPUP_NAME = "PART_Popup",
                            AM_BUTTON1_NAME = "PART_AMButton1",
                            AM_BUTTON2_NAME = "PART_AMButton2",
                            PM_BUTTON1_NAME = "PART_PMButton1",
                            PM_BUTTON2_NAME = "PART_PMButton2",
                            HOURS_PREVIOUS_BUTTON_NAME = "PART_HoursPreviousButton",
                            HOURS_NEXT_BUTTON_NAME = "PART_HoursNextButton",
                            MINUTES_PREVIOUS_BUTTON_NAME = "PART_MinutesPreviousButton",
                            MINUTES_NEXT_BUTTON_NAME = "PART_MinutesNextButton",
                            TIME_SEPARATOR_LABEL_NAME = "PART_TimeSeparatorLabel";

        public enum LayerDefaultOpened
        { BgFill, BgStroke, TxtDay, TxtWeek, TxtYearDecade, PrevNextIcn, DayStroke, BlDaysFg, HeaderFg, TimeBgFill, TimeBgStroke, TimeFg, AmPmFg, PopUpStroke, TodayStroke }

        public enum LayerActiveOpened
        { DayBg, TxtDayFg, TodayStroke }

        /// <summary>
        /// Template parts, filled by OnLoaded and set back to null by OnUnloaded. A null field
        /// means the part is not wired in the current load cycle.
        /// </summary>
        private TextBox? _TextBox;
        private Popup? _Popup;
        private ButtonBase? _AmButton1, _AmButton2, _PmButton1, _PmButton2, _HoursPreviousButton, _HoursNextButton, _MinutesPreviousButton, _MinutesNextButton;
        private UITextBlock? _TimeSeparatorLabel;
        /// <summary>
        /// Read once in the constructor. When it is true, OnApplyTemplate skips all wiring.
        /// </summary>
        private readonly bool _IsInDesignMode;
        /// <summary>
        /// Decides which branch OnLoaded takes. It is set by OnApplyTemplate or by the deferred
        /// dispatcher callback, and it is cleared by OnUnloaded.
        /// </summary>
        private bool _IsTemplateApplied;
        /// <summary>
        /// Only the internal constructor sets this. Otherwise Today falls back to DateTime.Today
        /// each time it is read.
        /// </summary>
        private readonly DateTime? _Today;
        /// <summary>
        /// Mirrors the BlackoutDates source collection (first) into the popup Calendar's
        /// BlackoutDates (second). It exists only between OnLoaded and OnUnloaded.
        /// </summary>
        private UICollectionSynchronization<CalendarDateRange, CalendarDateRange>? _BlackoutDatesSynchronizer;

        #endregion

        #region Bindable properties

        #region BlackoutDates

        /// <summary>
        /// The change callback forwards the new value to the synchronizer only when the
        /// synchronizer exists. Before that, OnLoaded reads the property itself when it creates the
        /// synchronizer. A value of another type reaches FirstCollection as null through the
        /// as-cast.
        /// </summary>
        public static readonly DependencyProperty BlackoutDatesProperty = DependencyProperty.Register(
            nameof(BlackoutDates),
            typeof(IEnumerable<CalendarDateRange>),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                null,
                FrameworkPropertyMetadataOptions.AffectsRender,
                (o, args) =>
                {
                    if (((UIDateTimePicker)o)._BlackoutDatesSynchronizer != null)
                    {
                        ((UIDateTimePicker)o)._BlackoutDatesSynchronizer!.FirstCollection =
                            args.NewValue as IEnumerable<CalendarDateRange>;
                    }
                }));

        [Category("UI")]
        [Description("Gets a collection of dates that are marked as not selectable.")]
        public IEnumerable? BlackoutDates
        {
            get => (IEnumerable<CalendarDateRange>?)GetValue(BlackoutDatesProperty);
            set => SetValue(BlackoutDatesProperty, value);
        }

        #endregion

        #region DisplayDate

        /// <summary>
        /// The default DateTime.Today is evaluated once, when the type's static fields are
        /// initialized, not for each instance. OnPopupOpened overwrites DisplayDate with
        /// SelectedDate whenever a date is selected.
        /// </summary>
        public static readonly DependencyProperty DisplayDateProperty = DependencyProperty.Register(
            nameof(DisplayDate),
            typeof(DateTime),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                DateTime.Today,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets the date to display.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the date to display.")]
        public DateTime DisplayDate
        {
            get => (DateTime)GetValue(DisplayDateProperty);
            set => SetValue(DisplayDateProperty, value);
        }

        #endregion

        #region DisplayDateEnd

        public static readonly DependencyProperty DisplayDateEndProperty = DependencyProperty.Register(
            nameof(DisplayDateEnd),
            typeof(DateTime?),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                default(DateTime?),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets the last date to be displayed.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the last date to be displayed.")]
        public DateTime? DisplayDateEnd
        {
            get => (DateTime?)GetValue(DisplayDateEndProperty);
            set => SetValue(DisplayDateEndProperty, value);
        }

        #endregion

        #region DisplayDateStart

        public static readonly DependencyProperty DisplayDateStartProperty = DependencyProperty.Register(
            nameof(DisplayDateStart),
            typeof(DateTime?),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                default(DateTime?),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets the first date to be displayed.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the first date to be displayed.")]
        public DateTime? DisplayDateStart
        {
            get => (DateTime?)GetValue(DisplayDateStartProperty);
            set => SetValue(DisplayDateStartProperty, value);
        }

        #endregion

        #region DisplayModeDate

        /// <summary>
        /// The default is CalendarMode.Month, the zero value of that enum.
        /// </summary>
        public static readonly DependencyProperty DisplayModeDateProperty = DependencyProperty.Register(
            nameof(DisplayModeDate),
            typeof(CalendarMode),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                default(CalendarMode),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets a value that indicates whether the calendar displays a month, year, or decade.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the calendar displays a month, year, or decade.")]
        public CalendarMode DisplayModeDate
        {
            get => (CalendarMode)GetValue(DisplayModeDateProperty);
            set => SetValue(DisplayModeDateProperty, value);
        }

        #endregion

        #region FirstDayOfWeek

        /// <summary>
        /// The default comes from CurrentCulture when the type is initialized. The text converters,
        /// by contrast, read CurrentUICulture on the dispatcher thread.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty = DependencyProperty.Register(
            nameof(FirstDayOfWeek),
            typeof(DayOfWeek),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek,
                FrameworkPropertyMetadataOptions.AffectsArrange));

        /// <summary>
        /// Gets or sets the day that is considered the beginning of the week.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the day that is considered the beginning of the week.")]
        public DayOfWeek FirstDayOfWeek
        {
            get => (DayOfWeek)GetValue(FirstDayOfWeekProperty);
            set => SetValue(FirstDayOfWeekProperty, value);
        }

        #endregion

        #region IsDropDownOpen

        /// <summary>
        /// OnPopupIsKeyboardFocusWithinChanged sets this back to false when keyboard focus leaves
        /// the popup while it is open.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen),
            typeof(bool),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Gets or sets a value that indicates whether the drop-down Calendar / Time is open or closed.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the drop-down Calendar / Time is open or closed.")]
        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        #endregion

        #region IsUpdateBindingOnReturn

        public static readonly DependencyProperty IsUpdateBindingOnReturnProperty = DependencyProperty.Register(
            nameof(IsUpdateBindingOnReturn),
            typeof(bool),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Defines, if control updates the binding on return key.
        /// </summary>
        [Category("UI")]
        [Description("Defines, if control updates the binding on return key.")]
        public bool IsUpdateBindingOnReturn
        {
            get => (bool)GetValue(IsUpdateBindingOnReturnProperty);
            set => SetValue(IsUpdateBindingOnReturnProperty, value);
        }

        #endregion

        #region Mode

        /// <summary>
        /// Date is the default mode. Any value other than Date or Time selects the combined
        /// date-and-time converter.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            nameof(Mode),
            typeof(EUIDateTimePickerMode),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                EUIDateTimePickerMode.Date,
                FrameworkPropertyMetadataOptions.AffectsMeasure,
                (o, args) =>
                {
                    // Before OnLoaded has wired the text box there is nothing to rebind. OnLoaded
                    // reads Mode itself when it creates the first binding.
                    var dateTimePicker = (UIDateTimePicker)o;
                    if (dateTimePicker._TextBox == null)
                    {
                        return;
                    }
                    if (args.NewValue is not EUIDateTimePickerMode mode)
                    {
                        return;
                    }
                    // SetBinding replaces the existing Text binding, so the text box switches
                    // format immediately while keeping the two-way link to SelectedDate.
                    BindingOperations.SetBinding(dateTimePicker._TextBox!, TextBox.TextProperty, new Binding
                    {
                        Source = dateTimePicker,
                        Path = new PropertyPath(SelectedDateProperty),
                        Mode = BindingMode.TwoWay,
                        Converter = mode switch
                        {
                            EUIDateTimePickerMode.Date =>
                                DateFormatConverter.Instance,
                            EUIDateTimePickerMode.Time =>
                                TimeFormatConverter.Instance,
                            _ =>
                                DateTimeFormatConverter.Instance
                        }
                    });
                }));

        /// <summary>
        /// Gets or sets a value that indicates whether the control displays a date, time, or date and time.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets a value that indicates whether the control displays a date, time, or date and time.")]
        public EUIDateTimePickerMode Mode
        {
            get => (EUIDateTimePickerMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        #endregion

        #region SelectedDate

        /// <summary>
        /// The change callback is the only place that refreshes the RelayCommands. Without it, the
        /// AM, PM, hour and minute buttons would keep a stale enabled state after SelectedDate
        /// changes.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register(
            nameof(SelectedDate),
            typeof(DateTime?),
            typeof(UIDateTimePicker),
            new FrameworkPropertyMetadata(
                default(DateTime?),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (o, args) =>
                {
                    CommandManager.InvalidateRequerySuggested(); // To refresh CanExecute of buttons.
                }));

        /// <summary>
        /// Gets or sets the currently selected date.
        /// </summary>
        [Category("UI")]
        [Description("Gets or sets the currently selected date.")]
        public DateTime? SelectedDate
        {
            get => (DateTime?)GetValue(SelectedDateProperty);
            set => SetValue(SelectedDateProperty, value);
        }

        #endregion

        /// <summary>
        /// Shared converter instances exposed so the control template can bind through them. They
        /// hold no per-control state.
        /// </summary>
        public static IMultiValueConverter SelectedDateConverter { get; } = new SelectedDateConverterInt();

        public static IValueConverter IsTimeAmConverter => IsTimeAmConverterInt.Instance;

        /// <summary>
        /// Hidden from IntelliSense, but still public so the template can reach it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static IMultiValueConverter IsTodayDateConverter { get; } = new IsTodayDateConverterInt();

        /// <summary>
        /// Gets the date that is treated as today.
        /// </summary>
        public DateTime Today => _Today ?? DateTime.Today;

        #endregion

        #region Constructor

        static UIDateTimePicker()
        {
            // Makes the control look up its default style under its own type, where the template
            // that supplies the PART_ elements is expected.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UIDateTimePicker), new FrameworkPropertyMetadata(typeof(UIDateTimePicker)));
        }

        /// <summary>
        /// Loaded and Unloaded drive the wiring and teardown of the template parts. Design mode is
        /// captured once, here.
        /// </summary>
        public UIDateTimePicker()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            _IsInDesignMode = DesignerProperties.GetIsInDesignMode(this);
        }

        /// <summary>
        /// Fixes the value returned by Today. Everything else matches the public constructor.
        /// </summary>
        internal UIDateTimePicker(DateTime today)
            : this() // For testing only.
        {
            _Today = today;
        }

        #endregion

        #region Eventhandling

        /// <summary>
        /// Has two paths. When the template is applied, every part whose field is still null is
        /// looked up and wired, so repeated calls add no duplicate handlers or bindings. Otherwise
        /// a call is queued on the dispatcher that applies the template and re-enters this method
        /// with the flag set.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            if (_IsTemplateApplied)
            {
                if (_TextBox == null)
                {
                    // The generic GetTemplateChild throws when the part is missing or has the
                    // wrong type, so the text box is required.
                    _TextBox = GetTemplateChild<TextBox>(TEXT_BOX_NAME);
                    BindingOperations.SetBinding(_TextBox, TextBox.TextProperty, new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(SelectedDateProperty),
                        Mode = BindingMode.TwoWay,
                        Converter = Mode switch
                        {
                            EUIDateTimePickerMode.Date => DateFormatConverter.Instance,
                            EUIDateTimePickerMode.Time => TimeFormatConverter.Instance,
                            _                          => DateTimeFormatConverter.Instance
                        }
                    });
                }
                if (_Popup == null)
                {
                    _Popup = GetTemplateChild<Popup>(POPUP_NAME);
                    // The popup's horizontal offset follows UISettings.InternalVariable2Property
                    // on this control. Opened and Closed are detached again in OnUnloaded.
                    BindingOperations.SetBinding(_Popup, Popup.HorizontalOffsetProperty, new Binding
                    {
                        Source = this,
                        Path = new PropertyPath(UISettings.InternalVariable2Property),
                        Mode = BindingMode.OneWay
                    });
                    _Popup.Opened += OnPopupOpened;
                    _Popup.Closed += OnPopupClosed;
                }
                // The 12-hour check runs at most once per call. Its result and designators are
                // shared by whichever AM and PM buttons are wired in this pass. In a 24-hour
                // culture both designators are null, so the buttons get null content.
                bool? is12HMode = null;
                string? amDesignator = null, pmDesignator = null;
                if (_AmButton1 == null)
                {
                    _AmButton1 = GetTemplateChild<ButtonBase>(AM_BUTTON1_NAME);
                    is12HMode = GetIs12HMode(out amDesignator, out pmDesignator);
                    _AmButton1.Content = amDesignator;
                    // Subtracts 12 hours, so 15:30 becomes 03:30 on the same day. The command can
                    // run only when GetIsAm returns false, which never happens in a 24-hour
                    // culture because GetIsAm then returns null. With a null SelectedDate in a
                    // 12-hour culture it can run, and the lifted subtraction leaves the value
                    // null.
                    _AmButton1.Command = new RelayCommand(() =>
                        {
                            SelectedDate = SelectedDate - TimeSpan.FromHours(12);
                        },
                        () => GetIsAm(SelectedDate) == false);
                }
                if (_AmButton2 == null)
                {
                    // The second AM button is optional. The as-cast leaves the field null when the
                    // part is missing, and the lookup is simply retried on the next OnLoaded.
                    _AmButton2 = GetTemplateChild(AM_BUTTON2_NAME) as ButtonBase;
                    if (_AmButton2 != null)
                    {
                        is12HMode ??= GetIs12HMode(out amDesignator, out pmDesignator);
                        _AmButton2.Content = amDesignator;
                        _AmButton2.Command = new RelayCommand(() =>
                            {
                                SelectedDate = SelectedDate - TimeSpan.FromHours(12);
                            },
                            () => GetIsAm(SelectedDate) == false);
                    }
                }
                if (_PmButton1 == null)
                {
                    _PmButton1 = GetTemplateChild<ButtonBase>(PM_BUTTON1_NAME);
                    is12HMode ??= GetIs12HMode(out amDesignator, out pmDesignator);
                    _PmButton1.Content = pmDesignator;
                    // Adds 12 hours, so 09:15 becomes 21:15. The command can run only while
                    // GetIsAm returns true, which means a 12-hour culture and a time before noon.
                    _PmButton1.Command = new RelayCommand(() =>
                        {
                            SelectedDate = SelectedDate + TimeSpan.FromHours(12);
                        },
                        () => GetIsAm(SelectedDate) == true);
                }
                if (_PmButton2 == null)
                {
                    _PmButton2 = GetTemplateChild(PM_BUTTON2_NAME) as ButtonBase;
                    if (_PmButton2 != null)
                    {
                        is12HMode ??= GetIs12HMode(out amDesignator, out pmDesignator);
                        _PmButton2.Content = pmDesignator;
                        _PmButton2.Command = new RelayCommand(() =>
                            {
                                SelectedDate = SelectedDate + TimeSpan.FromHours(12);
                            },
                            () => GetIsAm(SelectedDate) == true);
                    }
                }
                if (_HoursPreviousButton == null)
                {
                    // Steps the hour down and wraps inside the range from GetHoursAndRange,
                    // keeping the date, minute, second, millisecond and Kind. Ticks below one
                    // millisecond are dropped. In a 12-hour culture 00 wraps to 11 and 12 wraps to
                    // 23, so the AM/PM half never changes. In a 24-hour culture 00 wraps to 23.
                    _HoursPreviousButton = GetTemplateChild<ButtonBase>(HOURS_PREVIOUS_BUTTON_NAME);
                    _HoursPreviousButton.Command = new RelayCommand(() =>
                        {
                            var hour = GetHoursAndRange(SelectedDate, out var min, out var max);
                            if (hour.HasValue)
                            {
                                SetValue(
                                    SelectedDateProperty,
                                    new DateTime(
                                        SelectedDate!.Value.Year,
                                        SelectedDate.Value.Month,
                                        SelectedDate.Value.Day,
                                        hour.Value == min
                                            ? max
                                            : hour.Value - 1,
                                        SelectedDate.Value.Minute,
                                        SelectedDate.Value.Second,
                                        SelectedDate.Value.Millisecond,
                                        SelectedDate.Value.Kind));
                            }
                        },
                        () => SelectedDate != null);
                }
                if (_HoursNextButton == null)
                {
                    // Steps the hour up with the same wrapping. In a 12-hour culture 11 wraps to
                    // 00 and 23 to 12, while in a 24-hour culture 23 wraps to 00. The date never
                    // rolls over.
                    _HoursNextButton = GetTemplateChild<ButtonBase>(HOURS_NEXT_BUTTON_NAME);
                    _HoursNextButton.Command = new RelayCommand(() =>
                        {
                            var hour = GetHoursAndRange(SelectedDate, out var min, out var max);
                            if (hour.HasValue)
                            {
                                SetValue(
                                    SelectedDateProperty,
                                    new DateTime(
                                        SelectedDate!.Value.Year,
                                        SelectedDate.Value.Month,
                                        SelectedDate.Value.Day,
                                        hour.Value == max
                                            ? min
                                            : hour.Value + 1,
                                        SelectedDate.Value.Minute,
                                        SelectedDate.Value.Second,
                                        SelectedDate.Value.Millisecond,
                                        SelectedDate.Value.Kind));
                            }
                        },
                        () => SelectedDate != null);
                }
                if (_MinutesPreviousButton == null)
                {
                    // Wraps from minute 0 to 59 without touching the hour, so 10:00 becomes 10:59.
                    // The null-forgiving access depends on the CanExecute check that SelectedDate
                    // is not null.
                    _MinutesPreviousButton = GetTemplateChild<ButtonBase>(MINUTES_PREVIOUS_BUTTON_NAME);
                    _MinutesPreviousButton.Command = new RelayCommand(() =>
                        {
                            SetValue(
                                SelectedDateProperty,
                                new DateTime(
                                    SelectedDate!.Value.Year,
                                    SelectedDate.Value.Month,
                                    SelectedDate.Value.Day,
                                    SelectedDate.Value.Hour,
                                    SelectedDate.Value.Minute == 0 ? 59 : SelectedDate.Value.Minute - 1,
                                    SelectedDate.Value.Second,
                                    SelectedDate.Value.Millisecond,
                                    SelectedDate.Value.Kind));
                        },
                        () => SelectedDate != null);
                }
                if (_MinutesNextButton == null)
                {
                    // Wraps from minute 59 to 0 without carrying into the hour, so 10:59 becomes
                    // 10:00.
                    _MinutesNextButton = GetTemplateChild<ButtonBase>(MINUTES_NEXT_BUTTON_NAME);
                    _MinutesNextButton.Command = new RelayCommand(() =>
                        {
                            SetValue(
                                SelectedDateProperty,
                                new DateTime(
                                    SelectedDate!.Value.Year,
                                    SelectedDate.Value.Month,
                                    SelectedDate.Value.Day,
                                    SelectedDate.Value.Hour,
                                    SelectedDate.Value.Minute == 59 ? 0 : SelectedDate.Value.Minute + 1,
                                    SelectedDate.Value.Second,
                                    SelectedDate.Value.Millisecond,
                                    SelectedDate.Value.Kind));
                        },
                        () => SelectedDate != null);
                }
                if (_TimeSeparatorLabel == null)
                {
                    // The label between hours and minutes uses the UI culture's time separator,
                    // read once per wiring.
                    _TimeSeparatorLabel = GetTemplateChild<UITextBlock>(TIME_SEPARATOR_LABEL_NAME);
                    _TimeSeparatorLabel.Text = System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat.TimeSeparator;
                }
                if (_BlackoutDatesSynchronizer == null)
                {
                    // Starts with BlackoutDates as the first collection and does not watch
                    // property changes of the items. Updates stay locked on both sides until
                    // OnPopupOpened attaches the calendar's collection and unlocks the second
                    // side.
                    _BlackoutDatesSynchronizer =
                        new UICollectionSynchronizationInt<CalendarDateRange, CalendarDateRange>
                        {
                            IsObserveItemsPropertyChanged = false,
                            FirstCollection = BlackoutDates as IEnumerable<CalendarDateRange>
                        };
                    _BlackoutDatesSynchronizer!.LockUpdateOfBoth();
                }
            }
            else
            {
                // Runs at Send priority, ahead of other queued dispatcher work. If ApplyTemplate
                // causes OnApplyTemplate to run, that method sets the flag and wires the parts
                // itself, and the check below prevents a second pass. In design mode
                // OnApplyTemplate returns before setting the flag, so the wiring happens here
                // instead.
                Dispatcher.InvokeAsync(() =>
                {
                    ApplyTemplate();
                    if (!_IsTemplateApplied)
                    {
                        _IsTemplateApplied = true;
                        OnLoaded(this, new RoutedEventArgs());
                    }
                }, DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Undoes every step of OnLoaded for the parts that are present and resets the flag. It is
        /// called from Unloaded, OnApplyTemplate and Dispose, and every step is guarded by a null
        /// check, so repeated calls are harmless.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs args)
        {
            if (_TextBox != null)
            {
                // Clearing the binding stops the old text box from writing into SelectedDate after
                // it is released.
                BindingOperations.ClearBinding(_TextBox, TextBox.TextProperty);
                _TextBox = null;
            }
            if (_Popup != null)
            {
                BindingOperations.ClearBinding(_Popup, Popup.HorizontalOffsetProperty);
                _Popup.Opened -= OnPopupOpened;
                _Popup.Closed -= OnPopupClosed;
                _Popup = null;
            }
            if (_AmButton1 != null)
            {
                _AmButton1.Content = null;
                _AmButton1.Command = null;
                _AmButton1 = null;
            }
            if (_AmButton2 != null)
            {
                _AmButton2.Content = null;
                _AmButton2.Command = null;
                _AmButton2 = null;
            }
            if (_PmButton1 != null)
            {
                _PmButton1.Content = null;
                _PmButton1.Command = null;
                _PmButton1 = null;
            }
            if (_PmButton2 != null)
            {
                _PmButton2.Content = null;
                _PmButton2.Command = null;
                _PmButton2 = null;
            }
            if (_HoursPreviousButton != null)
            {
                _HoursPreviousButton.Command = null;
                _HoursPreviousButton = null;
            }
            if (_HoursNextButton != null)
            {
                _HoursNextButton.Command = null;
                _HoursNextButton = null;
            }
            if (_MinutesPreviousButton != null)
            {
                _MinutesPreviousButton.Command = null;
                _MinutesPreviousButton = null;
            }
            if (_MinutesNextButton != null)
            {
                _MinutesNextButton.Command = null;
                _MinutesNextButton = null;
            }
            if (_TimeSeparatorLabel != null)
            {
                _TimeSeparatorLabel.Text = null;
                _TimeSeparatorLabel = null;
            }
            // Detaching both collections drops the synchronizer's references to the source and to
            // the calendar's collection before the synchronizer itself is released.
            if (_BlackoutDatesSynchronizer != null)
            {
                _BlackoutDatesSynchronizer.FirstCollection = null;
                _BlackoutDatesSynchronizer.SecondCollection = null;
                _BlackoutDatesSynchronizer = null;
            }
            // With the flag cleared, the next Loaded event takes the deferred path and waits for
            // the template again.
            _IsTemplateApplied = false;
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Performs the teardown on the dispatcher thread, marshalling with a synchronous Invoke
        /// when called from another thread. Only Unloaded is detached, so a later Loaded event
        /// still wires the parts again.
        /// </summary>
        public void Dispose()
        {
            if (Dispatcher.CheckAccess())
            {
                Unloaded -= OnUnloaded;
                // OnUnloaded never reads its arguments, so a null event-args value is acceptable
                // here.
                OnUnloaded(this, null!);
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    Unloaded -= OnUnloaded;
                    OnUnloaded(this, null!);
                });
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// A new template brings new part instances, so the old wiring is removed first. In design
        /// mode the parts are then left unwired. Outside design mode the flag is set before
        /// OnLoaded runs, so OnLoaded takes the direct path.
        /// </summary>
        public sealed override void OnApplyTemplate()
        {
            OnUnloaded(this, new RoutedEventArgs());
            base.OnApplyTemplate();
            if (_IsInDesignMode)
            {
                return;
            }
            ApplyTemplate(); // Ensure that Template is applied.
            _IsTemplateApplied = true;
            OnLoaded(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Supplies a UIFrameworkElementAutomationPeer for UI automation clients.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer() => new UIFrameworkElementAutomationPeer(this);

        #endregion

        #region Helpers

        /// <summary>
        /// Throws the exception built by UIExceptions.ThrowUITemplateKeyException, naming the part
        /// and the expected type, when the child is missing or cannot be cast to T.
        /// </summary>
        [SuppressMessage("Style", "VSTHRD010:Invoke single-threaded types on Main thread")]
        protected T GetTemplateChild<T>(string controlName)
            where T : FrameworkElement
        {
            if (GetTemplateChild(controlName) is not T element)
            {
                throw UIExceptions.ThrowUITemplateKeyException(controlName, typeof(T), null);
            }
            return element;
        }

        /// <summary>
        /// Forces an arrow cursor while the popup is open; the focus handler clears it. It also
        /// records which side the popup opened on, attaches the calendar's blackout collection, and
        /// starts watching keyboard focus.
        /// </summary>
        private void OnPopupOpened(object? sender, EventArgs e)
        {
            if (_Popup != null)
            {
                Mouse.OverrideCursor = UICursors.Arrow;
                if (_Popup.Child is FrameworkElement popupChild)
                {
                    // Compares the screen X of the popup child with the control's own X. A
                    // negative difference means the popup begins further left, for example a child
                    // at 80 and a control at 100 give -20, and the internal variable becomes true.
                    // The value is written only when it changes, which avoids redundant property
                    // notifications.
                    if (DoubleFloatHelpers.Compare(popupChild.PointToScreen(new Point()).X - PointToScreen(new Point()).X, 0d) < 0)
                    {
                        if (UISettings.GetInternalVariable(this) as bool? != true)
                        {
                            UISettings.SetInternalVariable(this, true);
                        }
                    }
                    else
                    {
                        if (UISettings.GetInternalVariable(this) as bool? != false)
                        {
                            UISettings.SetInternalVariable(this, false);
                        }
                    }
                }
                // The calendar's collection is attached once per open, to the first Calendar found
                // in the popup's visual tree, and only after that are updates of the second side
                // unlocked.
                if (_BlackoutDatesSynchronizer != null && _BlackoutDatesSynchronizer.SecondCollection == null)
                {
                    var calendar = _Popup.Child.FindVisualChildren<System.Windows.Controls.Calendar>().FirstOrDefault();
                    if (calendar?.BlackoutDates != null)
                    {
                        _BlackoutDatesSynchronizer.SecondCollection = calendar.BlackoutDates;
                        _BlackoutDatesSynchronizer.UnlockUpdateOfSecondCollection();
                    }
                }
                // Subscribed on each open and unsubscribed in OnPopupClosed, so there is one
                // subscription per open popup.
                _Popup.IsKeyboardFocusWithinChanged += OnPopupIsKeyboardFocusWithinChanged;
            }
            // Moves the calendar view to the selected date so the popup opens on that month.
            // Without a selection the previous DisplayDate is kept.
            if (SelectedDate.HasValue)
            {
                DisplayDate = SelectedDate.Value;
            }
        }

        /// <summary>
        /// Locks both sides before detaching the calendar's collection, so changes to BlackoutDates
        /// made while the popup is closed are not pushed anywhere. The next open attaches the
        /// collection again.
        /// </summary>
        private void OnPopupClosed(object? sender, EventArgs e)
        {
            if (_BlackoutDatesSynchronizer?.SecondCollection != null)
            {
                _BlackoutDatesSynchronizer.LockUpdateOfBoth();
                _BlackoutDatesSynchronizer.SecondCollection = null;
            }
            _Popup!.IsKeyboardFocusWithinChanged -= OnPopupIsKeyboardFocusWithinChanged;
        }

        /// <summary>
        /// Any focus change inside the popup clears the forced cursor. A null or non-bool NewValue
        /// counts as focus lost, which closes the drop-down.
        /// </summary>
        private void OnPopupIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Mouse.OverrideCursor = null;
            if (IsDropDownOpen)
            {
                if (!((e.NewValue as bool?) ?? false))
                {
                    // Focus has left the building...
                    IsDropDownOpen = false;
                }
            }
        }

        /// <summary>
        /// Detects the clock type by formatting 13:00 with the UI culture's ShortTimePattern. Text
        /// such as "13:00" starts with "13", so the culture uses a 24-hour clock and both
        /// designators are null. Text such as "1:00 PM" means a 12-hour clock, and the culture's AM
        /// and PM designators are returned. GetIsAm calls this on every evaluation, so culture
        /// changes are picked up.
        /// </summary>
        private static bool GetIs12HMode(out string? amDesignator, out string? pmDesignator)
        {
            var cultureInfo = System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture.DateTimeFormat;
            // Only the hour of this fixed moment matters, because nothing but the time pattern is
            // applied to it.
            var time = new DateTime(2020, 1, 1, 13, 0, 0).ToString(cultureInfo.ShortTimePattern, cultureInfo);
            if (time.StartsWith("13", StringComparison.InvariantCulture))
            {
                amDesignator = null;
                pmDesignator = null;
                return false;
            }

            amDesignator = cultureInfo.AMDesignator;
            pmDesignator = cultureInfo.PMDesignator;
            return true;
        }

        /// <summary>
        /// Returns null in a 24-hour culture. In a 12-hour culture it returns true for 00:00
        /// through 11:59 and false from 12:00 onward or when the date is null. For example, 11:59
        /// gives true and 12:00 gives false.
        /// </summary>
        private static bool? GetIsAm(DateTime? dt) => GetIs12HMode(out var amDesignator, out var pmDesignator)
            ? (dt.HasValue && dt.Value.TimeOfDay >= TimeSpan.Zero && dt.Value.TimeOfDay < TimeSpan.FromHours(12))
            : null;

        /// <summary>
        /// Ensures from min / max.
        /// </summary>
        private static int? GetHoursAndRange(DateTime? dt, out int min, out int max)
        {
            // Builds the hour range that the hour buttons wrap within. PM in a 12-hour culture
            // gives 12 to 23, AM or a null date there gives 0 to 11, and a 24-hour culture gives 0
            // to 23. The returned hour is null only when the date is null.
            var isAm = GetIsAm(dt);
            min = isAm == false ? 12 : 0;
            max = isAm == true ? 11 : 23;
            return dt?.Hour;
        }

        #endregion
    }
}
