/*
 * Byte codes for how a driver parameter is edited: an input box (0) or a combo box (1).
 */
using System;

namespace FENLAVIK.Models.Data.Driver
{
	public enum ParamType : Byte
	{
		InputBox = 0x00,
		ComboBox = 0x01
	}
}
