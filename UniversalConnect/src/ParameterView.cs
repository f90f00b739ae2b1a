/*
 * Serializable holder pairing an ITargetWritable item with its name, value as text, description
 * and position index; it has no behavior of its own.
 */
using System;
using System.Threading.Channels;
using UniversalConnect.StdCommands;

namespace UniversalConnect
{
    [Serializable]
    public class ParameterView
    {
        public ITargetWritable Info { get; set; }
        
        public string Name { get; set; }
        
        public string ValAsString { get; set; }
        
        public string Description { get; set; }
        
        public int Index { get; set; }
    }
}
