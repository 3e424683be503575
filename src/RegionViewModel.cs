/*
 * Holds the state of one measured region for binding: name, temperatures, emissivity, outline
 * points and extreme positions, plus the InformationRectangle that displays them. The name,
 * temperature and emissivity setters raise change notification only when the value differs. Raw
 * samples are written into the public maxtemp and mintemp fields, and RefreshTemp copies them into
 * the bound properties, resets them to their markers and rewrites the rectangle's texts. The two
 * commands are created on first use and only raise SetNameEventHandler or SelectedEventHandler for
 * a listener to act on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CanvasDraw;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PCB_Client.Common;
using PCB_Client.Helpers;
using PCB_Client.Models;

namespace PCB_Client
{
    public class RegionViewModel : ObservableObject
    {
        private string name;
        private double maxTemp;
        private double minTemp;
        private double avgTemp;
        private double emissivity;
        private Point maxPos;
        private Point minPos;
        private RelayCommand _setAreaNameCommand;
        private RelayCommand _selectedAreaCommand;
        public event EventHandler SetNameEventHandler;
        public event EventHandler SelectedEventHandler;
        private bool isSelected;
        private bool isAlarm;

        public RegionViewModel()
        {
            Points = new List<Point>();
            XList = new List<double>();
            YList = new List<double>();
            // Both extreme positions start at (-1, -1) rather than the origin.
            maxPos = new Point(-1, -1);
            maxPos.X = -1;
            minPos = new Point(-1, -1);
        }
        public string Id { get; set; }
        public int Index { get; set; }
        public int Type { get; set; }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // An equal value returns early so bindings are not notified for an unchanged name;
                // the same guard appears in the temperature and emissivity setters below.
                if (name == value)
                {
                    return;
                }
                name = value;
                RaisePropertyChanged("Name");
            }
        }
        public double NameX { get; set; }
        public double NameY { get; set; }

        public double MaxTemp 
        {
            get
            {
                return maxTemp;
            }
            set
            {
                if (maxTemp == value)
                {
                    return;
                }
                maxTemp = value;
                RaisePropertyChanged("MaxTemp");
            }
        }

        public double MinTemp
        {
            get
            {
                return minTemp;
            }
            set
            {
                if (minTemp == value)
                {
                    return;
                }
                minTemp = value;
                RaisePropertyChanged("MinTemp");
            }
        }

        public double AvgTemp 
        {
            get
            {
                return avgTemp;
            }
            set
            {
                if (avgTemp == value)
                {
                    return;
                }
                avgTemp = value;
                RaisePropertyChanged("AvgTemp");
            }
        }
        public double Emissivity
        {
            get
            {
                return emissivity;
            }
            set
            {
                if (emissivity == value)
                {
                    return;
                }
                emissivity = value;
                RaisePropertyChanged("Emissivity");
            }
        }
        public List<Point> Points { get; set; }
        public List<double> XList { get; set; }
        public List<double> YList { get; set; }
        public Point MaxPos 
        {
            get
            {
                return maxPos;
            }
            set
            {
                maxPos = value;
            }
        }
        public Point MinPos
        {
            get
            {
                return minPos;
            }
            set
            {
                minPos = value;
            }
        }
        public int GraphicsId { get; set; }
        public InformationRectangle InfoRect { get; set; }

        public RelayCommand SetAreaNameCommand
        {
            get
            {
                // The command is built on first access and cached, so every binding gets the same
                // instance.
                return _setAreaNameCommand
                    ?? (_setAreaNameCommand = new RelayCommand(SetAreaName));
            }
        }
        public RelayCommand SelectedAreaCommand
        {
            get
            {
                return _selectedAreaCommand
                    ?? (_selectedAreaCommand = new RelayCommand(SelectedArea));
            }
        }
        private void SetAreaName()
        {
            // The null check keeps the command harmless when no listener is attached.
            if (SetNameEventHandler != null)
                SetNameEventHandler(this, EventArgs.Empty);
        }
        private void SelectedArea()
        {
            if (SelectedEventHandler != null)
                SelectedEventHandler(this, EventArgs.Empty);
        }
        public bool IsSelected
        {
            get { return isSelected; }
            // Set raises PropertyChanged only when the new value differs from the stored one.
            set { Set<bool>("IsSelected", ref isSelected, value); }
        }
        public bool IsAlarm
        {
            get { return isAlarm; }
            set { Set<bool>("IsAlarm", ref isAlarm, value); }
        }

        /// <summary>
        /// Publishes the samples gathered since the last call, then resets them. A field still at
        /// its marker (maxtemp at RangeMin, mintemp at RangeMax) means no sample arrived, so the
        /// previous MaxTemp or MinTemp is kept. InfoRect must be assigned beforehand, as it is used
        /// without a null check.
        /// </summary>
        public void RefreshTemp()
        {
            if (maxtemp != AppConfig.RangeMin)
            {
                MaxTemp = maxtemp;
            }
            if (mintemp != AppConfig.RangeMax)
            {
                MinTemp = mintemp;
            }
            // Restoring the markers lets the next call tell whether new samples arrived in
            // between.
            maxtemp = AppConfig.RangeMin;
            mintemp = AppConfig.RangeMax;
            // Temperatures are kept in centigrade and converted to the configured unit for display
            // with one decimal; a value outside the open range, including one equal to a limit,
            // shows "----".
            InfoRect.MaxText = !IsTempValidRange(MaxTemp) ? "----" 
                : string.Format("Max: {0:N1}{1}", UnitHelper.ConvertValueTo(TemperatureUnit.centigrade, 
                AppConfig.TemperatureUnit, MaxTemp), AppConfig.TemperatureUnitDesString);
            InfoRect.MinText = !IsTempValidRange(MinTemp) ? "----"
                : string.Format("Min: {0:N1}{1}", UnitHelper.ConvertValueTo(TemperatureUnit.centigrade,
                AppConfig.TemperatureUnit, MinTemp), AppConfig.TemperatureUnitDesString);
            InfoRect.IsAlarm = IsAlarm;
        }
        /// <summary>
        /// Both bounds are exclusive, so RangeMin and RangeMax themselves count as invalid.
        /// </summary>
        private bool IsTempValidRange(double value)
        {
            return (value < AppConfig.RangeMax)
                && (value > AppConfig.RangeMin);
        }

        /// <summary>
        /// Raw per-frame samples as float; they are public fields with no change notification, and
        /// only RefreshTemp publishes them. They start at the reset markers, as after a refresh.
        /// </summary>
        public float maxtemp = AppConfig.RangeMin;
        public float mintemp = AppConfig.RangeMax;
    }
}
