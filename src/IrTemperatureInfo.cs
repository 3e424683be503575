/*
 * Carries one temperature reading: its IrTempEnum kind, Id and ShapeType, the highest, lowest and
 * average temperatures, the X/Y positions of the highest and lowest points, and CountGt150.
 */
using System;
using System.Xml.Serialization;

namespace PCB_Client
{
    public class IrTemperatureInfo
    {
        public IrTempEnum Type { get; set; }
        public string Id { get; set; }
        public int ShapeType { get; set; }
        public float Maxtemp { get; set; }
        public float Mintemp { get; set; }
        public double Avgtemp { get; set; }
        public double MaxX { get; set; }
        public double MaxY { get; set; }
        public double MinX { get; set; } 
        public double MinY { get; set; } 
        public int CountGt150 { get; set; }
    }
}
