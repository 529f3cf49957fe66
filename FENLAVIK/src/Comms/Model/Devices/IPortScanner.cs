/*
 * Raises events when ports become available or are removed, and Start and Stop control the
 * scanning. Handlers attached after an event is raised do not see it.
 */
using System;

namespace FENLAVIK.Comms.Model.Devices
{
	public interface IPortScanner
	{
		event EventHandler<PortScannerEventArgs> PortAvailable;
		event EventHandler<PortScannerEventArgs> PortRemoved;

		void Start();
		void Stop();
	}
}
