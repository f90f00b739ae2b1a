/*
 * Holds twenty lists of parameter names, one per group, as public settable properties with no
 * logic of their own.
 */
using System.Collections.Generic;

namespace CyvaLio
{
    /// <summary>
    /// Parameter names shown in each group of the configuration page; saved and loaded as XML.
    /// </summary>
    public class ParametersMenu
    {
        /// <summary>
        /// Every group starts as an empty list, so a new object can be iterated or filled without
        /// null checks unless a caller assigns null. Names are kept as given: nothing removes
        /// duplicates or checks that a name exists.
        /// </summary>
        public List<string> MidWritableParams { get; set; } = new List<string>();
        public List<string> MidWritableCom { get; set; } = new List<string>();
        public List<string> MidWritable420mA { get; set; } = new List<string>();
        public List<string> FlowrateMeasOption { get; set; } = new List<string>();
        public List<string> VisualizationOption { get; set; } = new List<string>();
        public List<string> FlowMeasAcquisitionSetup { get; set; } = new List<string>();
        public List<string> FlowMeasConditioning { get; set; } = new List<string>();
        public List<string> Sensor { get; set; } = new List<string>();
        public List<string> Linearization { get; set; } = new List<string>();
        public List<string> PulseOutput { get; set; } = new List<string>();
        public List<string> Out420mA { get; set; } = new List<string>();
        public List<string> EmptyPipeDetection { get; set; } = new List<string>();
        public List<string> PressureMeasure { get; set; } = new List<string>();
        public List<string> TemperatureAndEnergyMeter { get; set; } = new List<string>();
        public List<string> TimeoutAndPassword { get; set; } = new List<string>();
        public List<string> GsmParams { get; set; } = new List<string>();
        public List<string> Bluetooth { get; set; } = new List<string>();
        public List<string> Modbus { get; set; } = new List<string>();
        public List<string> Utility { get; set; } = new List<string>();
        public List<string> Advanced { get; set; } = new List<string>();
    }
}
