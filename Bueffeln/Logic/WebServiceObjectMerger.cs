/*
 * Uses reflection to copy each property marked with UpdatedByWebServiceAttribute on dbObject's
 * runtime type from wsObject onto dbObject; all other properties keep their values.
 */
using Bueffeln.Interfaces;
using System.Linq;
using System.Reflection;

namespace Bueffeln.Logic
{
	public class WebServiceObjectMerger : IWebServiceObjectMerger
	{
		public void UpdateDbObjectFromWsObject<type>(type dbObject, type wsObject)
		{
			var properties = from property in dbObject.GetType().GetRuntimeProperties()
											 where property.GetCustomAttribute(typeof(UpdatedByWebServiceAttribute)) != null
											 select property;

			foreach (var property in properties)
			{
				property.SetValue(dbObject, property.GetValue(wsObject));
			}
		}
	}
}
