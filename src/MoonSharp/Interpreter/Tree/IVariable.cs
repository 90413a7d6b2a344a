/*
 * Compiler contract that emits an assignment to a variable from a stack offset and a tuple index.
 */
using MoonSharp.Interpreter.Execution.VM;

namespace MoonSharp.Interpreter.Tree
{
	internal interface IVariable
	{
		void CompileAssignment(ByteCode bc, int stackofs, int tupleidx);
	}
}
