/*
 * A named data source that can be opened to yield its content as a Stream.
 */
using System.IO;

namespace FENLAVIK.IO
{
	public interface ISource
	{
		string Path { get; }
		string Name { get; }
		string NameWithoutExtension { get; }

		Stream Open();
	}
}
