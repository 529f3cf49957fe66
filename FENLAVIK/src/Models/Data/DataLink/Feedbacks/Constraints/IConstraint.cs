/*
 * A value check on a float that can also record that it has been acknowledged.
 */
namespace FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints
{
	public interface IConstraint
	{
		bool Acknowledged { get; }

		bool IsValidFor(float value);

		void Acknowledge();
	}
}
