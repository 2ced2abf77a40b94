/*
 * Holds a graph viewer's display choices: units for temperature, time, capacity and power, a
 * smoothing level, a line thickness and a colour for each of fourteen plotted series. The
 * constructor fills every field with defaults and then overwrites those that appear in a JsonValue
 * tree. GetOutput writes every field back out under the same key names, so its result can be
 * passed to the constructor again to rebuild equal settings. Callers read the choices through
 * typed properties or bool shortcuts.
 */
using System;
using System.Drawing;

namespace LanreTra
  {
  public class GraphViewerSettings
    {
    /// <summary>
    /// Unit and style choices are kept as enums in memory but saved and loaded as their integer
    /// values.
    /// </summary>
    private GraphTemperature _temperature;
    private GraphTimeScale _timeScale;
    private GraphCapacity _capacity;
    private GraphPower _power;
    private GraphSmoothing _smoothing;
    private GraphLineThickness _lineThickness;

    /// <summary>
    /// Series colours, saved and loaded as signed 32-bit ARGB integers.
    /// </summary>
    private Color _voltageColor;
    private Color _rippleColor;
    private Color _currentColor;
    private Color _powerColor;
    private Color _tempColor;
    private Color _speedColor;
    private Color _throttleColor;
    private Color _powerOutColor;
    private Color _capacityColor;
    private Color _auxColor;
    private Color _becVoltageColor;
    private Color _motorTempColor;
    private Color _timingColor;
    private Color _accelerationColor;


    /// <summary>
    /// SetDefaults must run first so that any key missing from settings keeps its default instead
    /// of being left at the zero value of its field type.
    /// </summary>
    public GraphViewerSettings(JsonValue settings)
      {
      SetDefaults();
      ReadJson(settings);
      }



    /// <summary>
    /// Public, so it can also be called later to reset all twenty fields (six enums and fourteen
    /// colours) at once; it does not touch any JsonValue.
    /// </summary>
    public void SetDefaults()
      {
      _temperature = GraphTemperature.celsius;
      _timeScale = GraphTimeScale.seconds;
      _capacity = GraphCapacity.milliampHours;
      _power = GraphPower.watts;
      _smoothing = GraphSmoothing.disabled;
      _lineThickness = GraphLineThickness.Normal;

      _voltageColor = Color.Red;
      _rippleColor = Color.Purple;
      _currentColor = Color.Green;
      _powerColor = Color.Blue;
      _tempColor = Color.Magenta;
      _speedColor = Color.Brown;
      _throttleColor = Color.Black;
      _powerOutColor = Color.SteelBlue;
      _capacityColor = Color.Yellow;
      _auxColor = Color.Teal;
      _becVoltageColor = Color.Orange;
      _motorTempColor = Color.MediumPurple;
      _timingColor = Color.Navy;
      _accelerationColor = Color.RoyalBlue;

      }


    /// <summary>
    /// Each key is looked up on its own, and a null result leaves the current value, so a partial
    /// settings object changes only what it names. Convert.ToInt32 throws FormatException on
    /// non-numeric text, and an exception here escapes the constructor. Casting an int to an enum
    /// does not check it, so a number outside the enum's members is stored as is, and then none of
    /// that group's bool properties returns true.
    /// </summary>
    private void ReadJson (JsonValue settings)
      {
      JsonValue val = settings.GetSubValue ("temp");
      if (val != null)
        _temperature = (GraphTemperature)Convert.ToInt32 (val.Value);

      val = settings.GetSubValue ("time");
      if (val != null)
        _timeScale = (GraphTimeScale)Convert.ToInt32 (val.Value);

      val = settings.GetSubValue ("cap");
      if (val != null)
        _capacity = (GraphCapacity)Convert.ToInt32 (val.Value);

      val = settings.GetSubValue("power");
      if (val != null)
        _power = (GraphPower)Convert.ToInt32(val.Value);

      val = settings.GetSubValue ("smooth");
      if (val != null)
        _smoothing = (GraphSmoothing)Convert.ToInt32 (val.Value);

      val = settings.GetSubValue ("thick");
      if (val != null)
        _lineThickness = (GraphLineThickness)Convert.ToInt32 (val.Value);


      // Color.FromArgb(int) unpacks alpha from the top byte, then red, green and blue. For
      // example, "-65536" (0xFFFF0000) gives opaque red. The result matches Color.Red by ARGB but
      // is not a known colour, so comparing it to Color.Red with == returns false; compare
      // ToArgb() values instead.
      val = settings.GetSubValue ("VoltageColor");
      if (val != null)
        _voltageColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("RippleColor");
      if (val != null)
        _rippleColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("CurrentColor");
      if (val != null)
        _currentColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("PowerColor");
      if (val != null)
        _powerColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("TempColor");
      if (val != null)
        _tempColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("SpeedColor");
      if (val != null)
        _speedColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("ThrottleColor");
      if (val != null)
        _throttleColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("PowerOutColor");
      if (val != null)
        _powerOutColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("CapacityColor");
      if (val != null)
        _capacityColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("AuxColor");
      if (val != null)
        _auxColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("BecVoltageColor");
      if (val != null)
        _becVoltageColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("MotorTempColor");
      if (val != null)
        _motorTempColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("TimingColor");
      if (val != null)
        _timingColor = Color.FromArgb (Convert.ToInt32 (val.Value));

      val = settings.GetSubValue ("AccelerationColor");
      if (val != null)
        _accelerationColor = Color.FromArgb (Convert.ToInt32 (val.Value));
  
      }


    /// <summary>
    /// Builds a fresh JsonValue holding one child per field, named with exactly the keys ReadJson
    /// looks up. Any key renamed here must be renamed there too, or saved values will silently fall
    /// back to defaults on load.
    /// </summary>
    public JsonValue GetOutput()
      {
      JsonValue json = new JsonValue();
      // Enums are written as their integer values in text, which is the form ReadJson converts
      // back with Convert.ToInt32.
      json.AddSubValue (new JsonValue() { Name = "temp", Value = ((int)_temperature).ToString() });
      json.AddSubValue (new JsonValue() { Name = "time", Value = ((int)_timeScale).ToString() });
      json.AddSubValue (new JsonValue() { Name = "cap", Value = ((int)_capacity).ToString() });
      json.AddSubValue (new JsonValue() { Name = "power", Value = ((int)_power).ToString() });
      json.AddSubValue (new JsonValue() { Name = "smooth", Value = ((int)_smoothing).ToString() });
      json.AddSubValue (new JsonValue() { Name = "thick", Value = ((int)_lineThickness).ToString() });

      // ToArgb packs the colour into a signed int, so opaque colours come out negative. For
      // example, the default Color.Black throttle colour is written as "-16777216".
      json.AddSubValue (new JsonValue() { Name = "VoltageColor", Value = _voltageColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "RippleColor", Value = _rippleColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "CurrentColor", Value = _currentColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "PowerColor", Value = _powerColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "TempColor", Value = _tempColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "SpeedColor", Value = _speedColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "ThrottleColor", Value = _throttleColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "PowerOutColor", Value = _powerOutColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "CapacityColor", Value = _capacityColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "AuxColor", Value = _auxColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "BecVoltageColor", Value = _becVoltageColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "MotorTempColor", Value = _motorTempColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "TimingColor", Value = _timingColor.ToArgb().ToString() });
      json.AddSubValue (new JsonValue() { Name = "AccelerationColor", Value = _accelerationColor.ToArgb().ToString() });

      return json;
      }


    #region Properties

    /// <summary>
    /// Each shortcut compares against a single enum member, so for a defined value exactly one
    /// property in its group is true. Celcius keeps its spelling as it stands.
    /// </summary>
    public bool Celcius { get { return _temperature == GraphTemperature.celsius; } }
    public bool Fahrenheit { get { return _temperature == GraphTemperature.fahrenheit; } }
    public bool Kelvin { get { return _temperature == GraphTemperature.kelvin; } }


    /// <summary>
    /// Time, capacity, power, smoothing and thickness shortcuts follow the same one-member test as
    /// the temperature group.
    /// </summary>
    public bool Seconds { get { return _timeScale == GraphTimeScale.seconds; } }
    public bool Minutes { get { return _timeScale == GraphTimeScale.minutes; } }
    public bool Hours { get { return _timeScale == GraphTimeScale.hours; } }

    public bool AmpHours { get { return _capacity == GraphCapacity.ampHours; } }
    public bool MilliampHours { get { return _capacity == GraphCapacity.milliampHours; } }
    public bool WattHours { get { return _capacity == GraphCapacity.wattHours; } }

    public bool Watts { get { return _power == GraphPower.watts; } }
    public bool Horsepower { get { return _power == GraphPower.horsepower; } }

    public bool DisableSmoothing { get { return _smoothing == GraphSmoothing.disabled; } }
    public bool LowSmoothing { get { return _smoothing == GraphSmoothing.low; } }
    public bool HighSmoothing { get { return _smoothing == GraphSmoothing.high; } }

    public bool NormalThickness { get { return _lineThickness == GraphLineThickness.Normal; } }
    public bool ThickThickness { get { return _lineThickness == GraphLineThickness.Thick; } }
    public bool ThiccThickness { get { return _lineThickness == GraphLineThickness.Thicc; } }

    /// <summary>
    /// Returns the enum's underlying integer unchanged, so the drawn weight depends on the numbers
    /// assigned to GraphLineThickness members. That same number is also what GetOutput saves under
    /// "thick".
    /// </summary>
    public int LineWeight { get { return (int)_lineThickness; } }


    /// <summary>
    /// Setters store any value without checking it. A change reaches saved settings only when
    /// GetOutput is called again afterwards.
    /// </summary>
    public GraphTemperature Temperature { get { return _temperature; } set { _temperature = value; } }
    public GraphTimeScale TimeScale { get { return _timeScale; } set { _timeScale = value; } }
    public GraphCapacity Capacity { get { return _capacity; } set { _capacity = value; } }
    public GraphPower Power { get { return _power; } set { _power = value; } }
    public GraphSmoothing Smoothing { get { return _smoothing; } set { _smoothing = value; } }
    public GraphLineThickness LineThickness { get { return _lineThickness; } set { _lineThickness = value; } }


    /// <summary>
    /// Colour setters also accept any Color, including partly transparent ones. Its alpha survives
    /// a save and load because ToArgb and FromArgb both carry the alpha byte.
    /// </summary>
    public Color VoltageColor { get { return _voltageColor; } set { _voltageColor = value; } }
    public Color RippleColor { get { return _rippleColor; } set { _rippleColor = value; } }
    public Color CurrentColor { get { return _currentColor; } set { _currentColor = value; } }
    public Color PowerColor { get { return _powerColor; } set { _powerColor = value; } }
    public Color TempColor { get { return _tempColor; } set { _tempColor = value; } }
    public Color SpeedColor { get { return _speedColor; } set { _speedColor = value; } }
    public Color ThrottleColor { get { return _throttleColor; } set { _throttleColor = value; } }
    public Color PowerOutColor { get { return _powerOutColor; } set { _powerOutColor = value; } }
    public Color CapacityColor { get { return _capacityColor; } set { _capacityColor = value; } }
    public Color AuxColor { get { return _auxColor; } set { _auxColor = value; } }
    public Color BecVoltageColor { get { return _becVoltageColor; } set { _becVoltageColor = value; } }
    public Color MotorTempColor { get { return _motorTempColor; } set { _motorTempColor = value; } }
    public Color TimingColor { get { return _timingColor; } set { _timingColor = value; } }
    public Color AccelerationColor { get { return _accelerationColor; } set { _accelerationColor = value; } }


    #endregion
    }
  }
