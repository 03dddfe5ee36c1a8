#region — MKRequestBody MK.Networking
namespace TorvaRa.Networking
{
	// Base of every request body; the serializer writes "$type" so the server can tell requests
	// that share an endpoint apart.
	public class MKRequestBody
	{
	}
}
#endregion
