// The namespace the retry strategies (DefaultRetryFlow, ParallelProgressionRetryFlow) import; it
// holds no type of its own in this code.
namespace Valroren.RetryApi
{
}
