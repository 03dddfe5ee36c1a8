/*
 * Device details: the model, graphics ids and memory, system memory, processor and a source
 * string.
 */
namespace TorvaRa.Networking.Support
{
	public class MetaData
	{
		public string model;
		public int gfxDeviceId;
		public int gfxDeviceVendorId;
		public int gfxMemory;
		public int systemMemory;
		public string processor;
		public string source;
	}
}
