// Stand-in for Unity UI Extensions: plain components holding the values the game sets.
namespace UnityEngine.UI.Extensions
{
    public sealed class UILineRenderer : Behaviour
    {
        public Vector2[] Points = new Vector2[0];
        public void SetAllDirty() { }
    }

    public sealed class UIParticleSystem : Behaviour { }
}
