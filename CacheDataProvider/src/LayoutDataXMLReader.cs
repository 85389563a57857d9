/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace CacheDataProvider
{
	public class LayoutDataXMLReader
	{
		public LayoutDataXMLReader ()
		{
		}
	}
}
