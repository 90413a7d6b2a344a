// Stand-in for MoonSharp (the Lua interpreter): only the types the vendored src/MoonSharp interfaces name, without members.
using System;

namespace MoonSharp.Interpreter
{
    public class Script
    {
    }

    public class Table
    {
    }

    public class DynValue
    {
    }

    public class CallbackArguments
    {
    }

    public class ScriptExecutionContext
    {
    }

    public class ScriptRuntimeException : Exception
    {
    }
}

namespace MoonSharp.Interpreter.Debugging
{
    public enum WatchType
    {
    }
}

namespace MoonSharp.Interpreter.Execution.VM
{
    public class ByteCode
    {
    }
}

namespace MoonSharp.Interpreter.Interop
{
    public interface IUserDataDescriptor
    {
    }

    public class ParameterDescriptor
    {
    }
}

namespace MoonSharp.Interpreter.Interop.BasicDescriptors
{
    public interface IMemberDescriptor
    {
    }
}
