/*
 * Contract for assigning a table's data onto an object without checks.
 */
namespace MoonSharp.Interpreter.Interop
{
    public interface IPropertyTableAssigner
	{
		void AssignObjectUnchecked(object o, Table data);
	}
}
