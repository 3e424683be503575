/*
 * Holds the descriptive data of one picture as bindable properties: version, serial number, file
 * name, side, distance, electrical readings, ambient temperature, resolution, file size and file
 * times. Each setter stores the new value and raises PropertyChanged through the MVVM Light base
 * class only when it differs from the stored one. Bound views therefore refresh on real changes
 * only, and assigning an equal value does nothing.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System;
using System.Windows.Interop;
using Renderer.Core;
namespace PCB_Client
{
    /// <summary>
    /// Whoever fills this model sets each property on its own, and every setter that changes a
    /// value sends its own notification, so filling all twelve properties can raise up to twelve
    /// events.
    /// </summary>
    public class PictureViewModel : ViewModelBase
    {

        public string Version
        {
            get => _version;

            set
            {
                // String equality compares contents, so an equal string from another source raises
                // nothing, and null replacing null counts as equal.
                if (_version == value)
                {
                    return;
                }

                _version = value;
                // The name passed must match the property name exactly, because bindings look the
                // property up by this string; renaming the property alone would leave views stale.
                RaisePropertyChanged("Version");
            }
        }
        public string SerialNo
        {
            get => _serialno;

            set
            {
                if (_serialno == value)
                {
                    return;
                }

                _serialno = value;
                RaisePropertyChanged("SerialNo");
            }
        }
        public string FileName
        {
            get => _fileName;

            set
            {
                if (_fileName == value)
                {
                    return;
                }

                _fileName = value;
                RaisePropertyChanged("FileName");
            }
        }
        public int FileSide
        {
            get => _fileSide;

            set
            {
                if (_fileSide == value)
                {
                    return;
                }

                _fileSide = value;
                RaisePropertyChanged("FileSide");
            }
        }
        public double Distance
        {
            get => _distance;

            set
            {
                // NaN never compares equal to itself, so assigning NaN while NaN is stored raises
                // a notification every time; this holds for every double property here.
                if (_distance == value)
                {
                    return;
                }

                _distance = value;
                RaisePropertyChanged("Distance");
            }
        }
        public double Current
        {
            get => _current;

            set
            {
                if (_current == value)
                {
                    return;
                }

                _current = value;
                RaisePropertyChanged("Current");
            }
        }
        public double Voltage
        {
            get => _voltage;

            set
            {
                if (_voltage == value)
                {
                    return;
                }

                _voltage = value;
                RaisePropertyChanged("Voltage");
            }
        }
        public double AmbientTemperature
        {
            get => _ambientTemperature;

            set
            {
                if (_ambientTemperature == value)
                {
                    return;
                }

                _ambientTemperature = value;
                RaisePropertyChanged("AmbientTemperature");
            }
        }
        public string Resolution
        {
            get => _resolution;

            set
            {
                if (_resolution == value)
                {
                    return;
                }

                _resolution = value;
                RaisePropertyChanged("Resolution");
            }
        }
        public double FileSize
        {
            get => _fileSize;

            set
            {
                if (_fileSize == value)
                {
                    return;
                }

                _fileSize = value;
                RaisePropertyChanged("FileSize");
            }
        }
        public DateTime CreationTime
        {
            get => _creationTime;

            set
            {
                // DateTime equality compares ticks only, so two times that differ only in Kind
                // count as equal and raise nothing.
                if (_creationTime == value)
                {
                    return;
                }

                _creationTime = value;
                RaisePropertyChanged("CreationTime");
            }
        }
        public DateTime LastWriteTime
        {
            get => _lastWriteTime;

            set
            {
                if (_lastWriteTime == value)
                {
                    return;
                }

                _lastWriteTime = value;
                RaisePropertyChanged("LastWriteTime");
            }
        }

        /// <summary>
        /// Strings start as null, numbers as zero and times as the default DateTime, which is
        /// DateTime.MinValue; views show these values until a setter runs.
        /// </summary>
        string _version = null;
        string _serialno = null;
        string _fileName = null;
        int _fileSide = 0;
        double _distance = 0;
        double _current = 0;
        double _voltage = 0;
        double _ambientTemperature = 0;
        string _resolution = null;
        double _fileSize = 0;
        DateTime _creationTime = new DateTime();
        DateTime _lastWriteTime = new DateTime();

    }
}
