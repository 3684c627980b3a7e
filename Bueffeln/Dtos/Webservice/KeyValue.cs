/*
 * Holds one string key and its string value.
 */
namespace Bueffeln.Dtos.Webservice
{
    public class KeyValue : DtoBase
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
