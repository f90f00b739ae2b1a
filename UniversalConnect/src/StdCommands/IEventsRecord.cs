/*
 * Contract for an event record, exposed as a list of field names and a list of fields.
 */
namespace UniversalConnect.StdCommands
{
    public interface IEventsRecord
    {
        public List<string> fieldNames { get; }
        public List<string> fields { get; }
    }
}
