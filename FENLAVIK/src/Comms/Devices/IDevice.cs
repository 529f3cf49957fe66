/*
 * Byte-stream contract for a named endpoint that can be opened and closed, read or written as raw
 * bytes either synchronously or as tasks, and given read and write timeouts. Each read and write
 * comes in a whole-array form and an offset/count form. Every async form takes a CancellationToken
 * with no default, so callers pass CancellationToken.None when they have none.
 */
using System.Threading.Tasks;

namespace FENLAVIK.Comms.Devices
{
	public interface IDevice
	{
		string Name { get; }

		bool IsOpen { get; }

		void Close();

		void Open();

		int ReadByte();

		int Read(byte[] buffer);

		int Read(byte[] buffer, int offset, int count);

		Task<int> ReadByteAsync(System.Threading.CancellationToken cancellationToken);

		Task<int> ReadAsync(byte[] buffer, System.Threading.CancellationToken cancellationToken);

		Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken);

		void Write(byte[] bytes);

		void Write(byte[] bytes, int offset, int length);

		Task WriteAsync(byte[] bytes, System.Threading.CancellationToken cancellationToken);

		Task WriteAsync(byte[] bytes, int offset, int length, System.Threading.CancellationToken cancellationToken);

		void SetReadTimeout(int timeout);

		void SetWriteTimeout(int timeout);
	}
}
