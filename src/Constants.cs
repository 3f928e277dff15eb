/*
 * Enumerations for parameter modes, bitstream choices and MSG codes, whose members carry explicit
 * values 0x01 to 0x07.
 */
namespace USBTransfer {
	public enum ParametersVariant {
		NONE,
		UPLOAD,
		DOWNLOAD,
		SECTOR_ERASE
	}

	public enum BitstreamVariant {
		DEFAULT,
		USER,
		ALTERNATIVE
	}

	public enum MSG {
		OK = 0x01,
		JUMPER_ERROR = 0x02,
		SECTOR_SA_ERROR = 0x03,
		ERASE_OP = 0x04,
		READ_OP = 0x05,
		WRITE_OP = 0x06,
		WRITE_SWAP_OP = 0x07
	}

} // namespace
