namespace com.ms.iis.fenvozo_net.samples.servlets
{
	// The Java access flags the samples pass to [JavaFlags].
	public static class Flags
	{
		public const int PUBLIC = 0x0001;
		public const int PROTECTED = 0x0004;
		public const int STATIC = 0x0008;
		public const int FINAL = 0x0010;
	}
}
