/*
 * Feedback state built from constraints: it tests a float, can flash, can be acknowledged, and
 * dispatches itself to a feedback visitor.
 */
using FENLAVIK.Models.Data.DataLink.Feedbacks.Constraints;

namespace FENLAVIK.Models.Data.DataLink.Feedbacks
{
	public interface IFeedback
	{
		Constraint[] Constraints { get; }

		bool Flashing { get; }

		bool IsValidFor(float val);

		bool Acknowledged { get; }

		void Acknowledge();

		T Accept<T>(IFeedbackVisitor<T> visitor);
	}
}
