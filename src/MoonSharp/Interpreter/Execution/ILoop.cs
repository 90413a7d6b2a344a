/*
 * Loop contract for the compiler: it reports whether the loop is a boundary and emits break code
 * into the bytecode.
 */
namespace MoonSharp.Interpreter.Execution
{
	internal interface ILoop
	{
		bool IsBoundary();

		void CompileBreak(VM.ByteCode bc);
	}
}
