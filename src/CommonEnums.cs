/*
 * Declares the UI language choices and the identifiers of shared UI strings.
 */
namespace net.calverex.packetqueen {
	public enum UILanguage {
		English,
		Japanese
	}

	public enum UIStringID {
		CONFIRM,
		YES,
		NO,
		NOTICE
	}
}
