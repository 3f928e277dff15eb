/*
 * Holds three public integers, number, sa and ea, defaulting to 1, 2 and 3.
 */
using System.Windows.Forms;

namespace USBTransfer
{
	public class Sector
	{
		public int number, sa, ea;
		
		public Sector()
		{
			number = 1;
			sa = 2;
			ea = 3;
		}
	}
}
