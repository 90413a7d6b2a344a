/*
 * Weighted graph contract that gives the node count and the weight of the edge between two node
 * indices.
 */
namespace Valroren.Utils
{
    public interface IGraph
    {
        int GetNumberOfNodes();
        float GetEdgeWeight(int fromNode, int toNode);
    }
}
