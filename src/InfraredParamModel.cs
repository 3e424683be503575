/*
 * Holds infrared camera parameters for data binding: image mode, palette, temperature span and
 * range limits, measurement corrections (emissivity, distance, humidity, window, atmosphere and
 * background values) and a strength value. Temperature fields are stored in Celsius. Each Display
 * property converts between Celsius and the unit in Models.AppConfig.TemperatureUnit through
 * UnitHelper.ConvertValue, so a view can edit in its own unit while the stored value stays in
 * Celsius. Setters notify in one of three ways: Set alone, Set followed by an extra
 * RaisePropertyChanged, or plain assignment followed by RaisePropertyChanged.
 */
using GalaSoft.MvvmLight;

namespace PCB_Client
{
    public class InfraredParamModel : ObservableObject
    {
        /// <summary>
        /// Plain auto-property: changes raise no PropertyChanged.
        /// </summary>
        public int IrParamType { get; set; }

        private int imagePattern = 2;
        public int ImagePattern
        {
            get { return this.imagePattern; }
            set
            {
                this.Set<int>("ImagePattern", ref this.imagePattern, value);
                // Set already notifies when the value changes, and this second call raises again
                // regardless. Listeners therefore get two events on a change, and one even when
                // the same value is assigned.
                this.RaisePropertyChanged(() => this.ImagePattern);
            }
        }

        private int palette = 1;

        public int Palette
        {
            get { return this.palette; }
            set
            {
                this.Set<int>("Palette", ref this.palette, value);
                this.RaisePropertyChanged(() => this.Palette);
            }
        }

        private bool wideTempAuto;

        public bool WideTempAuto
        {
            get { return this.wideTempAuto; }
            set
            {
                this.Set<bool>("WideTempAuto", ref this.wideTempAuto, value);
                this.RaisePropertyChanged(() => this.WideTempAuto);
            }
        }
        private double wideLowerTemp;

        public double WideLowerTemp
        {
            get { return this.wideLowerTemp; }
            set
            {
                this.Set<double>("WideLowerTemp", ref this.wideLowerTemp, value);
                // Set notifies only under WideLowerTemp. This call tells bindings on
                // WideLowerTempDisplay, which reads the same field, to fetch the value again.
                this.RaisePropertyChanged(() => this.WideLowerTempDisplay);
            }
        }
        public double WideLowerTempDisplay
        {
            // The unit is read on every get. A unit change alone raises nothing here, so a bound
            // view keeps showing the old figure until this property is notified.
            get { return PCB_Client.Helpers.UnitHelper.ConvertValue(this.wideLowerTemp, Common.TemperatureUnit.centigrade, Models.AppConfig.TemperatureUnit); }
            set
            {
                // Goes through the Celsius property, so bindings to both names are told.
                this.WideLowerTemp = PCB_Client.Helpers.UnitHelper.ConvertValue(value, Models.AppConfig.TemperatureUnit, Common.TemperatureUnit.centigrade);
            }
        }
        /// <summary>
        /// Default upper bound is 70 Celsius, while the lower bound starts at 0.
        /// </summary>
        private double wideUpperTemp = 70d;

        public double WideUpperTemp
        {
            get { return this.wideUpperTemp; }
            set
            {
                this.Set<double>("WideUpperTemp", ref this.wideUpperTemp, value);
                this.RaisePropertyChanged(() => this.WideUpperTempDisplay);
            }
        }
        public double WideUpperTempDisplay
        {
            get { return PCB_Client.Helpers.UnitHelper.ConvertValue(this.wideUpperTemp, Common.TemperatureUnit.centigrade, Models.AppConfig.TemperatureUnit); }
            set
            {
                this.WideUpperTemp = PCB_Client.Helpers.UnitHelper.ConvertValue(value, Models.AppConfig.TemperatureUnit, Common.TemperatureUnit.centigrade);
            }
        }
        /// <summary>
        /// Default is 400 Celsius, and MinTempRange starts at 0. No setter keeps MinTempRange below
        /// MaxTempRange, or WideLowerTemp below WideUpperTemp.
        /// </summary>
        private double maxTempRange = 400d;

        public double MaxTempRange
        {
            get { return this.maxTempRange; }
            set
            {
                this.Set<double>("MaxTempRange", ref this.maxTempRange, value);
                this.RaisePropertyChanged(() => this.MaxTempRangeDisplay);
            }
        }
        public double MaxTempRangeDisplay
        {
            get { return PCB_Client.Helpers.UnitHelper.ConvertValue(this.maxTempRange, Common.TemperatureUnit.centigrade, Models.AppConfig.TemperatureUnit); }
            set
            {
                this.maxTempRange = PCB_Client.Helpers.UnitHelper.ConvertValue(value, Models.AppConfig.TemperatureUnit, Common.TemperatureUnit.centigrade);
                this.RaisePropertyChanged(() => this.MaxTempRangeDisplay);
            }
        }
        private double minTempRange;

        public double MinTempRange
        {
            get { return this.minTempRange; }
            set
            {
                this.Set<double>("MinTempRange", ref this.minTempRange, value);
                this.RaisePropertyChanged(() => this.MinTempRangeDisplay);
            }
        }
        public double MinTempRangeDisplay
        {
            get { return PCB_Client.Helpers.UnitHelper.ConvertValue(this.minTempRange, Common.TemperatureUnit.centigrade, Models.AppConfig.TemperatureUnit); }
            set
            {
                this.MinTempRange = PCB_Client.Helpers.UnitHelper.ConvertValue(value, Models.AppConfig.TemperatureUnit, Common.TemperatureUnit.centigrade);
            }
        }
        /// <summary>
        /// WideMinTemp and WideMaxTemp have no Display counterpart and are not unit-converted by
        /// this class.
        /// </summary>
        private double wideMinTemp;
        public double WideMinTemp
        {
            get { return this.wideMinTemp; }
            set
            {
                this.Set<double>("WideMinTemp", ref this.wideMinTemp, value);
            }
        }
        private double wideMaxTemp;

        public double WideMaxTemp
        {
            get { return this.wideMaxTemp; }
            set
            {
                this.Set<double>("WideMaxTemp", ref this.wideMaxTemp, value);
            }
        }

        /// <summary>
        /// Auto-property: assignments raise no PropertyChanged, so a bound view does not refresh by
        /// itself.
        /// </summary>
        public double GainFactor { get; set; }
        /// <summary>
        /// Default is 0.95; the setter accepts any float, including values above 1.
        /// </summary>
        private float emissivity = 0.95f;

        public float Emissivity
        {
            get { return this.emissivity; }
            set
            {
                this.Set<float>("Emissivity", ref this.emissivity, value);
            }
        }
        private float distance;

        public float Distance
        {
            get { return this.distance; }
            set
            {
                this.Set<float>("Distance", ref this.distance, value);
            }
        }
        private float humidity;

        public float Humidity
        {
            get { return humidity; }
            set
            {
                // Assigns and raises unconditionally, so each assignment notifies even when the
                // value is the same. WinTemp, WinTrans, AtmTemp, AtmTrans and BkgTemp behave the
                // same way.
                humidity = value;
                this.RaisePropertyChanged(() => Humidity);
            }
        }
        private float winTemp;

        public float WinTemp
        {
            get { return winTemp; }
            set
            {
                winTemp = value;
                this.RaisePropertyChanged(() => WinTemp);
            }
        }
        private float winTrans;

        public float WinTrans
        {
            get { return winTrans; }
            set
            {
                winTrans = value;
                this.RaisePropertyChanged(() => WinTrans);
            }
        }

        private float atmTemp;
        public float AtmTemp
        {
            get { return atmTemp; }
            set
            {
                atmTemp = value;
                this.RaisePropertyChanged(() => AtmTemp);
            }
        }
        private float atmTrans;

        public float AtmTrans
        {
            get { return atmTrans; }
            set
            {
                atmTrans = value;
                this.RaisePropertyChanged(() => AtmTrans);
            }
        }
        private float bkgTemp;

        public float BkgTemp
        {
            get { return bkgTemp; }
            set
            {
                bkgTemp = value;
                this.RaisePropertyChanged(() => BkgTemp);
            }
        }

        /// <summary>
        /// StrengthMinimum (0) and StrengthMaximum (100) can only be set inside this class, and
        /// nothing here changes them after construction.
        /// </summary>
        public int StrengthMinimum { get; private set; }

        public int StrengthMaximum { get; private set; } = 100;
        /// <summary>
        /// Starts at 50, the middle of 0..100. The setter does not clamp, so assigning 150 stores
        /// 150.
        /// </summary>
        private int strengthValue = 50;

        public int StrengthValue
        {
            get { return strengthValue; }
            set
            {
                this.Set<int>("StrengthValue", ref this.strengthValue, value);
            }
        }
    }
}
