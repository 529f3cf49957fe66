/*
 * Converts a float for each concrete unit type, with one Visit per unit. The nullable result
 * allows null to be returned in place of a number.
 */
namespace FENLAVIK.Models.MeasurementUnits.Transformer
{
	public interface IMeasurementUnitTransformer
	{
		float? Visit(Raw unit, float value);

		float? Visit(Volt unit, float value);

		float? Visit(Ohm unit, float value);

		float? Visit(KPa unit, float value);

		float? Visit(PSI unit, float value);

		float? Visit(Celsius unit, float value);

		float? Visit(Fahrenheit unit, float value);
	}
}
