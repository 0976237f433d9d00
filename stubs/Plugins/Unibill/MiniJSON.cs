// Stand-in for the Unibill billing plugin: its JSON writer, handed on to System.Text.Json.
using System.Text.Json;

namespace Unibill.Impl
{
	public static class MiniJSON
	{
		public static string jsonEncode(object json)
		{
			return JsonSerializer.Serialize(json);
		}
	}
}
