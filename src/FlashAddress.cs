/*
 * Holds one flash address in real form and converts it to and from a user-range form shifted by a
 * fixed offset.
 */
namespace USBTransfer {
	/// <summary>Summary description for FlashAddress.</summary>

	public class FlashAddress {
		int realValue;
		int userRangeOffset;

		public FlashAddress(int newValue, bool inRealRange, int userRangeOffset) {
			this.userRangeOffset = userRangeOffset;
			setValue(newValue, inRealRange);
		}

		public void setValue(int newValue, bool inRealRange) {
			// Example: offset 0x8000 and user value 0x10 store 0x8010.
			realValue = inRealRange ? newValue : newValue + userRangeOffset;
		}

		public int getValue(bool inRealRange) {
			return inRealRange ? realValue : realValue - userRangeOffset;
		}
	} 	// class

} // namespace
