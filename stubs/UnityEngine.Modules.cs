// Stand-in for the Unity engine's UI, TextMesh Pro, scene management and tilemap modules.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
    }
}

namespace UnityEngine.Tilemaps
{
    public class TileBase : Object
    {
    }

    /// <summary>Unit cells: cell (x, y, z) has its centre at (x + 0.5, y + 0.5, z).</summary>
    public class Tilemap : Component
    {
        readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        public BoundsInt cellBounds => tiles.Count == 0 ? new BoundsInt() : new BoundsInt(
            new Vector3Int(tiles.Keys.Min(p => p.x), tiles.Keys.Min(p => p.y), tiles.Keys.Min(p => p.z)),
            new Vector3Int(tiles.Keys.Max(p => p.x) + 1, tiles.Keys.Max(p => p.y) + 1, tiles.Keys.Max(p => p.z) + 1));

        public bool HasTile(Vector3Int position) => tiles.ContainsKey(position);

        public Vector3 GetCellCenterWorld(Vector3Int position) => new Vector3(position.x + 0.5f, position.y + 0.5f, position.z);

        public void SetTile(Vector3Int position, TileBase tile) => tiles[position] = tile;
    }

    public class TilemapRenderer : Component
    {
        public int sortingOrder;
    }
}
