/*
 * Provides a templated numeric input control that keeps a clamped, rounded Number in storage units
 * and shows it in display units with a unit suffix. Number is the dependency property, and
 * DisplayNumber and DisplayNumberString convert between storage and display units for five
 * measurement types and format or parse the text. Edits arrive from the template's text box when
 * it loses focus, from the Up and Down keys through the class commands, and from dragging the
 * template's GridSplitter. Each of these paths ends by setting DisplayNumber, which goes through
 * coercion, and then refreshes the text box. Every text update looks up PART_NumericTextBox and
 * does nothing when the template has not supplied it. A separate DoubleConverter formats and
 * parses doubles for bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Globalization;
using System.Windows.Threading;
using EvdeVik.Utilities;
using EvdeVik.Properties;

namespace EvdeVik.Controls
{
  [TemplatePart(Name = "PART_DecrementNumberButton", Type = typeof(RepeatButton))]
  [TemplatePart(Name = "PART_IncrementNumberButton", Type = typeof(RepeatButton))]
  [TemplatePart(Name = "PART_NumericTextBox", Type = typeof(TextBox))]
  [TemplatePart(Name = "PART_Slider", Type = typeof(GridSplitter))]
  public class NumericTextBox : System.Windows.Controls.Control
  {
    /// <summary>
    /// Registers every dependency property, routed event and class command once for the type, with
    /// defaults of Maximum 100, Minimum 0, Number 0, DecimalPlaces 2 and StorageDecimalPlaces 6.
    /// The DefaultStyleKey override makes WPF look up the theme style keyed by NumericTextBox, and
    /// that style supplies the template with the named parts.
    /// </summary>
    static NumericTextBox()
    {
      MaximumProperty =
        DependencyProperty.Register("Maximum", typeof(double), typeof(NumericTextBox),
                                        new UIPropertyMetadata(100.0, OnMaximumChanged, OnCoerceMaximum));

      MaximumChangedEvent = EventManager.RegisterRoutedEvent("MaximumChanged", RoutingStrategy.Bubble,
                                                             typeof(RoutedEventHandler), typeof(NumericTextBox));

      MinimumProperty =
        DependencyProperty.Register("Minimum", typeof(double), typeof(NumericTextBox),
                                        new UIPropertyMetadata(0.0, OnMinimumChanged, OnCoerceMinimum));

      MinimumChangedEvent = EventManager.RegisterRoutedEvent("MinimumChanged", RoutingStrategy.Bubble,
                                                             typeof(RoutedEventHandler), typeof(NumericTextBox));

      NumberProperty =
        DependencyProperty.Register("Number", typeof(double), typeof(NumericTextBox),
                                        new UIPropertyMetadata(0.0, OnNumberChanged, OnCoerceNumber));

      NumberChangedEvent = EventManager.RegisterRoutedEvent("NumberChanged", RoutingStrategy.Bubble,
                                                            typeof(RoutedEventHandler), typeof(NumericTextBox));

      DecimalPlacesProperty = DependencyProperty.Register("DecimalPlaces", typeof(int), typeof(NumericTextBox),
                                                          new FrameworkPropertyMetadata(2, OnDecimalPlacesChanged), ValidateDecimalPlaces);

      StorageDecimalPlacesProperty = DependencyProperty.Register("StorageDecimalPlaces", typeof(int), typeof(NumericTextBox),
                                                                new FrameworkPropertyMetadata(6, OnStorageDecimalPlacesChanged), ValidateStorageDecimalPlaces);

      MeasurementProperty = DependencyProperty.Register("Measurement", typeof(MeasurementType), typeof(NumericTextBox),
                                                          new FrameworkPropertyMetadata(MeasurementTypes.None, OnMeasurementChanged), ValidateMeasurement);

      StorageUnitProperty = DependencyProperty.Register("StorageUnit", typeof(MeasurementUnit), typeof(NumericTextBox),
                                                          new FrameworkPropertyMetadata(MeasurementUnits.None, OnStorageUnitChanged), ValidateStorageUnit);

      DisplayUnitProperty = DependencyProperty.Register("DisplayUnit", typeof(MeasurementUnit), typeof(NumericTextBox),
                                                          new FrameworkPropertyMetadata(MeasurementUnits.None, OnDisplayUnitChanged), ValidateDisplayUnit);

      InitializeCommands();

      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTextBox),
                                                                new FrameworkPropertyMetadata(typeof(NumericTextBox)));
    }

    public NumericTextBox()
    {
      // ShowSpinButtons is read only in OnApplyTemplate, so a change takes effect only if it is
      // made before the template is applied.
      this.ShowSpinButtons = true;
    }

    public double DisplayNumber
    {
        // For Length, Area, Volume, Velocity and Acceleration the stored Number is converted from
        // StorageUnit to DisplayUnit; any other measurement type shows Number as stored.
        get
        {
            if (Measurement.Equals(MeasurementTypes.Length) ||
                Measurement.Equals(MeasurementTypes.Area) ||
                Measurement.Equals(MeasurementTypes.Volume) ||
                Measurement.Equals(MeasurementTypes.Velocity) ||
                Measurement.Equals(MeasurementTypes.Acceleration))
                return MeasurementUnits.ConvertValue(StorageUnit, DisplayUnit, Number);
            return Number;
        }
        set
        {
            // Applies the reverse conversion, display to storage, before assigning Number, so
            // clamping to Minimum and Maximum and rounding happen in storage units. The value read
            // back can therefore differ from the one written.
            if (Measurement.Equals(MeasurementTypes.Length) ||
                Measurement.Equals(MeasurementTypes.Area) ||
                Measurement.Equals(MeasurementTypes.Volume) ||
                Measurement.Equals(MeasurementTypes.Velocity) ||
                Measurement.Equals(MeasurementTypes.Acceleration))
                Number = MeasurementUnits.ConvertValue(DisplayUnit, StorageUnit, value);
            else Number = value;
        }
    }

    /// <summary>
    /// A fresh NumberFormatInfo is culture-independent, so the text always uses '.' as the decimal
    /// separator; the getter below overwrites its digit count on every read.
    /// </summary>
    NumberFormatInfo _numberFormatInfo =  new NumberFormatInfo();
    public string DisplayNumberString
    {
      get
      {
        _numberFormatInfo.NumberDecimalDigits = DecimalPlaces;
        // Uses fixed-point format with DecimalPlaces digits; for example, DisplayNumber 2.5 with
        // DecimalPlaces 2 gives "2.50".
        return DisplayNumber.ToString("f", _numberFormatInfo);
      }
      set
      {
        var s = value;
        var r = 0.0;
        // Parses with the invariant culture and NumberStyles.Any, so ',' counts as a group
        // separator rather than a decimal point, and a trailing unit suffix makes the parse fail.
        // When parsing fails, DisplayNumber is left unchanged.
        if (Double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out r)) DisplayNumber = r;
      }
    }

    public bool ShowSpinButtons { get; set; }

    #region MaximumProperty
    public static readonly DependencyProperty MaximumProperty;

    public double Maximum
    {
      get { return (double)GetValue(MaximumProperty); }
      set { SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// Static coercion callbacks forward to the virtual instance overrides so a subclass can change
    /// coercion; for Maximum the base override returns the value unchanged.
    /// </summary>
    private static object OnCoerceMaximum(DependencyObject o, object value)
    {
      var numericTextBox = o as NumericTextBox;
      if (numericTextBox != null)
        return numericTextBox.OnCoerceMaximum((double)value);
      return value;
    }

    protected virtual double OnCoerceMaximum(double value)
    {
      return value;
    }

    private static void OnMaximumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var numericTextBox = o as NumericTextBox;
      if (numericTextBox != null)
        numericTextBox.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Only raises MaximumChanged; the routed args carry no old or new value.
    /// </summary>
    protected virtual void OnMaximumChanged(double oldValue, double newValue)
    {
      RaiseEvent(new RoutedEventArgs(MaximumChangedEvent, this));
    }

    public static readonly RoutedEvent MaximumChangedEvent;
    #endregion // MaximumProperty

    #region MinimumProperty
    public static readonly DependencyProperty MinimumProperty;

    public double Minimum
    {
      get { return (double)GetValue(MinimumProperty); }
      set { SetValue(MinimumProperty, value); }
    }

    private static object OnCoerceMinimum(DependencyObject o, object value)
    {
      var numericTextBox = o as NumericTextBox;
      if (numericTextBox != null)
        return numericTextBox.OnCoerceMinimum((double)value);
      return value;
    }

    protected virtual double OnCoerceMinimum(double value)
    {
      return value;
    }

    private static void OnMinimumChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var numericTextBox = o as NumericTextBox;
      if (numericTextBox != null)
        numericTextBox.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
    }

    protected virtual void OnMinimumChanged(double oldValue, double newValue)
    {
      RaiseEvent(new RoutedEventArgs(MinimumChangedEvent, this));
    }

    public static readonly RoutedEvent MinimumChangedEvent;
    #endregion // MinimumProperty

    #region NumberProperty
    public static readonly DependencyProperty NumberProperty;

    private static object OnCoerceNumber(DependencyObject o, object value)
    {
      var numericTextBox = o as NumericTextBox;
      if (numericTextBox != null)
        return numericTextBox.OnCoerceNumber((double)value);
      return value;
    }

    protected virtual double OnCoerceNumber(double value)
    {
      // Clamps into [Minimum, Maximum] and then rounds to StorageDecimalPlaces. With Minimum 0,
      // Maximum 100 and 6 places, 123.4 becomes 100, -5 becomes 0 and 3.14159265 becomes 3.141593.
      // Math.Round here rounds midpoints to even.
      return Math.Round(Math.Min(Maximum, Math.Max(Minimum, value)), StorageDecimalPlaces);
    }

    private static void OnNumberChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
    {
      var numericTextBox = o as NumericTextBox;
      if (numericTextBox != null)
        numericTextBox.OnNumberChanged((double)e.OldValue, (double)e.NewValue);
    }

    /// <summary>
    /// Runs after coercion, so the text shows the coerced value. It writes the number without the
    /// unit suffix, which UpdateNumericTextBox adds back when a caller invokes it afterwards.
    /// </summary>
    protected virtual void OnNumberChanged(double oldValue, double newValue)
    {
      RaiseEvent(new RoutedEventArgs(NumberChangedEvent, this));

      // Update the number string
      var templateChild = GetTemplateChild("PART_NumericTextBox") as TextBox;
      if (templateChild != null)
        templateChild.Text = DisplayNumberString;
    }

    // Provide CLR accessors for the event
    public event RoutedEventHandler NumberChanged
    {
      add { AddHandler(NumberChangedEvent, value); }
      remove { RemoveHandler(NumberChangedEvent, value); }
    }

    public static readonly RoutedEvent NumberChangedEvent;

    /// <summary>
    /// Holds the value in storage units after coercion; DisplayNumber is the same value in display
    /// units.
    /// </summary>
    public double Number
    {
      get { return (double)GetValue(NumberProperty); }
      set { SetValue(NumberProperty, value); }
    }
    #endregion

    #region DecimalPlacesProperty
    public static readonly DependencyProperty DecimalPlacesProperty;

    public int DecimalPlaces
    {
        get
        {
            var ret = (int)GetValue(DecimalPlacesProperty);
            // When the DataContext is a global::Cutting.Control, it can override the stored
            // setting.
            var c = DataContext as global::Cutting.Control;
            if (c == null)
                return ret;
            // A CT_LONG control whose measurement cannot be converted shows 0 decimal places
            // regardless of the stored setting, so with a stored 2 the text is "5" instead of
            // "5.00". The same value also sets the step size in Change.
            if (c.ControlType == global::Cutting.Control.ControlTypes.CT_LONG && !Measurement.AppCanConvert()) return 0;
            return ret;
        }
      set { SetValue(DecimalPlacesProperty, value); }
    }

    private static void OnDecimalPlacesChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
    {
      var numericTextBox = element as NumericTextBox;
    }

    private static bool ValidateDecimalPlaces(object value)
    {
      // Negative values are rejected, and SetValue then throws an ArgumentException instead of
      // storing them.
      return ((int)value >= 0);
    }
    #endregion // DecimalPlacesProperty

    #region StorageDecimalPlacesProperty
    public static readonly DependencyProperty StorageDecimalPlacesProperty;

    public int StorageDecimalPlaces
    {
      get { return (int)GetValue(StorageDecimalPlacesProperty); }
      set { SetValue(StorageDecimalPlacesProperty, value); }
    }

    private static void OnStorageDecimalPlacesChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
    {
      var numericTextBox = element as NumericTextBox;
    }

    private static bool ValidateStorageDecimalPlaces(object value)
    {
      return ((int)value >= 0);
    }
    #endregion // StorageDecimalPlacesProperty

    #region MeasurementProperty
    public static readonly DependencyProperty MeasurementProperty;

    public MeasurementType Measurement
    {
      get { return (MeasurementType)GetValue(MeasurementProperty); }
      set { SetValue(MeasurementProperty, value); }
    }

    private static void OnMeasurementChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
    {
    }

    private static bool ValidateMeasurement(object value)
    {
      return true;
    }
    #endregion // MeasurementProperty

    #region StorageUnitProperty
    public static readonly DependencyProperty StorageUnitProperty;

    public MeasurementUnit StorageUnit
    {
      get { return (MeasurementUnit)GetValue(StorageUnitProperty); }
      set { SetValue(StorageUnitProperty, value); }
    }

    private static void OnStorageUnitChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
    {
    }

    private static bool ValidateStorageUnit(object value)
    {
      return true;
    }
    #endregion // StorageUnitProperty

    #region DisplayUnitProperty
    public static readonly DependencyProperty DisplayUnitProperty;

    public MeasurementUnit DisplayUnit
    {
      get { return (MeasurementUnit)GetValue(DisplayUnitProperty); }
      set { SetValue(DisplayUnitProperty, value); }
    }

    private static void OnDisplayUnitChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
    {
    }

    private static bool ValidateDisplayUnit(object value)
    {
      return true;
    }
    #endregion // DisplayUnitProperty

    /// <summary>
    /// Gets the step used by the increase and decrease commands.
    /// </summary>
    public double Change
    {
        get
        {
            // With no storage decimals, a step is one whole storage unit. For the five convertible
            // measurement types that unit is expressed in display units, so DisplayNumber's setter
            // converts it back to 1 storage unit. Otherwise the step is one unit in the last
            // displayed digit; for example, DecimalPlaces 2 gives 0.01. The test reads
            // StorageDecimalPlaces, while the step size comes from DecimalPlaces.
            if (StorageDecimalPlaces == 0)
            {
                if (Measurement.Equals(MeasurementTypes.Length) ||
                    Measurement.Equals(MeasurementTypes.Area) ||
                    Measurement.Equals(MeasurementTypes.Volume) ||
                    Measurement.Equals(MeasurementTypes.Velocity) ||
                    Measurement.Equals(MeasurementTypes.Acceleration))
                    return MeasurementUnits.ConvertValue(StorageUnit, DisplayUnit, 1);

                return 1;
            }
            return 1 / Math.Pow(10, DecimalPlaces);
        }
    }

    /// <summary>
    /// Last cumulative horizontal offset seen during the current splitter drag; it is reset to 0
    /// when the drag completes.
    /// </summary>
    private double m_LastDelta = 0.0;

    // DisplayUnitType
    public string DisplayUnitType
    {
      // Reads and writes its own field, looked up by name through MeasurementUnits.Get, which is
      // separate from the DisplayUnit dependency property used for conversion and the suffix.
      get { return m_displayUnitType.ShortName; }
      set { m_displayUnitType = MeasurementUnits.Get(value); }
    }
    Utilities.MeasurementUnit m_displayUnitType;

    // DisplayUnitText
    public string DisplayUnitText
    {
      get
      {
          // If either the measurement or the unit is null, there is no suffix; otherwise the
          // unit's short name is inserted into the measurement's format string.
          if ((Measurement != null) && (DisplayUnit != null))
            return String.Format(Measurement.FormatString, DisplayUnit.ShortName);
        return "";
      }
    }

    #region Commands
    public static RoutedCommand IncreaseCommand { get { return _increaseCommand; } }
    public static RoutedCommand DecreaseCommand { get { return _decreaseCommand; } }

    private static RoutedCommand _increaseCommand;
    private static RoutedCommand _decreaseCommand;

    /// <summary>
    /// Called once from the static constructor. Because these are class bindings, every
    /// NumericTextBox instance responds to the Up and Down keys and the two commands without any
    /// per-instance setup.
    /// </summary>
    private static void InitializeCommands()
    {
      // Increase command event will be raised when the Up key is pressed.
      _increaseCommand = new RoutedCommand("IncreaseCommand", typeof(NumericTextBox));
      CommandManager.RegisterClassCommandBinding(typeof(NumericTextBox),
        new CommandBinding(_increaseCommand, new ExecutedRoutedEventHandler(OnIncreaseCommand)));
      CommandManager.RegisterClassInputBinding(typeof(NumericTextBox),
        new InputBinding(_increaseCommand, new KeyGesture(Key.Up)));

      _decreaseCommand = new RoutedCommand("DecreaseCommand", typeof(NumericTextBox));
      CommandManager.RegisterClassCommandBinding(typeof(NumericTextBox),
        new CommandBinding(_decreaseCommand, new ExecutedRoutedEventHandler(OnDecreaseCommand)));
      CommandManager.RegisterClassInputBinding(typeof(NumericTextBox),
        new InputBinding(_decreaseCommand, new KeyGesture(Key.Down)));
    }

    /// <summary>
    /// The sender is the element whose class binding handled the command; any other sender is
    /// ignored.
    /// </summary>
    private static void OnIncreaseCommand(object sender, ExecutedRoutedEventArgs e)
    {
      var numericTextBox = sender as NumericTextBox;
      if (numericTextBox != null)
          numericTextBox.ChangeNumber(numericTextBox.Change);
    }

    private static void OnDecreaseCommand(object sender, ExecutedRoutedEventArgs e)
    {
      var numericTextBox = sender as NumericTextBox;
      if (numericTextBox != null)
          numericTextBox.ChangeNumber(-numericTextBox.Change);
    }
    #endregion

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // Hookup the events for when the edit text is presented and hidden
      var templateChild = GetTemplateChild("PART_NumericTextBox") as TextBox;
      if (templateChild != null)
      {
        // While the text box has focus it shows the bare number, and otherwise it shows the number
        // plus its unit; these two handlers do that switching.
        templateChild.GotFocus += new RoutedEventHandler(numericTextBox_GotFocus);
        templateChild.LostFocus += new RoutedEventHandler(numericTextBox_LostFocus);
      }

      var gridSplitter = GetTemplateChild("PART_Slider") as GridSplitter;
      if (gridSplitter != null)
      {
        gridSplitter.DragDelta += new DragDeltaEventHandler(gridsplitter_DragDelta);
        gridSplitter.DragCompleted += new DragCompletedEventHandler(gridsplitter_DragCompleted);
      }

      // Hidden keeps the parts' layout space; the template still contains them.
      if (!ShowSpinButtons)
      {
        if (gridSplitter != null)
          gridSplitter.Visibility = Visibility.Hidden;
        var repeatButton = GetTemplateChild("PART_DecrementNumberButton") as RepeatButton;
        if (repeatButton != null)
          repeatButton.Visibility = Visibility.Hidden;
        repeatButton = GetTemplateChild("PART_IncrementNumberButton") as RepeatButton;
        if (repeatButton != null)
          repeatButton.Visibility = Visibility.Hidden;
      }

      // Fills the text box with the number and unit as soon as the template exists, because the
      // property callbacks cannot reach the text box before this point.
      UpdateNumericTextBox();
    }

    private void gridsplitter_DragCompleted(object sender, DragCompletedEventArgs e)
    {
      m_LastDelta = 0.0;
    }

    private void gridsplitter_DragDelta(object sender, DragDeltaEventArgs e)
    {
      // Treats HorizontalChange as a running total for the drag and adds only the part that is new
      // since the previous event, truncated toward zero to whole display units. For example,
      // totals of 3.6 and then 7.2 add 3, then (int)3.6 = 3. Going through DisplayNumber means the
      // result is clamped and rounded like any other edit.
      DisplayNumber += (int)(e.HorizontalChange - m_LastDelta);
      m_LastDelta = e.HorizontalChange;
      // Runs after the assignment so the unit suffix is added back after OnNumberChanged has
      // written the bare number.
      UpdateNumericTextBox();
    }

    /// <summary>
    /// Queued on the dispatcher so the text replacement and SelectAll run after the current focus
    /// event has finished processing rather than inside it. The unit suffix is dropped so only the
    /// number is edited.
    /// </summary>
    private void numericTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        // Update the number string
        Dispatcher.BeginInvoke(
            new Action(() =>
            {
                var templateChild = GetTemplateChild("PART_NumericTextBox") as TextBox;
                if (templateChild != null)
                {
                    templateChild.Text = DisplayNumberString;
                    templateChild.SelectAll();
                }
            }
            )
        );
    }

    private void numericTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      // Update the number string
      var templateChild = GetTemplateChild("PART_NumericTextBox") as TextBox;
      if (templateChild != null)
      {
        // Reparses only when the user changed the text. A failed parse leaves Number as it was,
        // and UpdateNumericTextBox then rewrites the text.
        if (templateChild.Text != DisplayNumberString)
          DisplayNumberString = templateChild.Text;
        UpdateNumericTextBox();
      }
    }

    /// <summary>
    /// Shows the current number and its unit in the text box.
    /// </summary>
    public void UpdateNumericTextBox()
    {
        // Update the number string
        var templateChild = GetTemplateChild("PART_NumericTextBox") as TextBox;
        if (templateChild != null)
        {
            templateChild.Text = DisplayNumberString;
            // Appends the suffix, so if DisplayUnitText were "cm" the text would become "2.50 cm";
            // an empty suffix leaves just the number.
            if (!DisplayUnitText.Equals(""))
            {
                templateChild.Text += " ";
                templateChild.Text += DisplayUnitText;
            }
        }
    }

    protected void ChangeNumber(double dChange)
    {
        // Goes through DisplayNumber so a step given in display units is converted, clamped and
        // rounded before it is stored. UpdateNumericTextBox then restores the unit suffix that the
        // number-changed callback drops.
        DisplayNumber += dChange;
        UpdateNumericTextBox();
    }
  }

    /// <summary>
    /// Convert formats invariantly when the parameter is a format string. ConvertBack
    /// always parses invariantly, so input must use '.', and text that fails to parse is handed
    /// back unchanged as a string.
    /// </summary>
    public class DoubleConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// A string parameter is used as a composite format with the invariant culture; for
        /// example, "{0:F2}" turns 3.14159 into "3.14". Any other parameter is ignored and the
        /// value's own ToString is used, which follows the current culture for a double. The
        /// culture argument is never read.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = parameter as string;
            if (format != null)
                return String.Format(CultureInfo.InvariantCulture, format, value);

            return value.ToString();
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = value as string;
            var r = 0.0;
            if (Double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out r))
                return r;

            return str;
        }

        #endregion
    }
}
