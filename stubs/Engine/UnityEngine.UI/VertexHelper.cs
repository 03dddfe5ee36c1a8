// Stands in for Unity UI's VertexHelper, the mesh builder a Graphic fills (nothing is drawn here).
namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
