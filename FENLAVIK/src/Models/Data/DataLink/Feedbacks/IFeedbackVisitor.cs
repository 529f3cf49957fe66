/*
 * One Visit per feedback kind. T here is invariant, unlike the covariant T of IDataModelVisitor.
 */
namespace FENLAVIK.Models.Data.DataLink.Feedbacks
{
	public interface IFeedbackVisitor<T>
	{
		T Visit(Inactive feedback);

		T Visit(Default feedback);

		T Visit(Ok feedback);

		T Visit(Warning feedback);

		T Visit(Alarm feedback);
	}
}
