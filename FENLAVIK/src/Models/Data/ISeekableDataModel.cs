/*
 * Seek contract. The interface has no access modifier, so it is internal to its assembly.
 */
namespace FENLAVIK.Models.Data
{
	interface ISeekableDataModel
	{
		void SeekFromTail(int to);

		void SeekStarted();

		void SeekEnded();
	}
}
