/*
 * Ways a cloud save conflict can be resolved, with fixed numeric values.
 */
namespace FendaDex.CloudSave
{
    public enum CloudSaveConflictSolution
    {
        Cancel = 0,
        Local = 1,
        Remote = 2
    }
}
