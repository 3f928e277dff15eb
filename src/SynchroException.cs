/*
 * An exception type that adds no message or data to its base Exception.
 */
using System;

namespace USBTransfer
{
	public class SynchroException : Exception
	{
		public SynchroException ()
		{	}
	}
}
