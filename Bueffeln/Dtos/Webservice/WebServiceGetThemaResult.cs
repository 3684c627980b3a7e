/*
 * Declares no members of its own beyond what DtoBase provides.
 */
namespace Bueffeln.Dtos.Webservice
{
    public class WebServiceGetThemaResult : DtoBase
    {
    }
}
