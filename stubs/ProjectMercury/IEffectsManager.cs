// Stand-in for ProjectMercury 3.x (a particle library that is not available): the interface an
// effects manager component is registered under as a game service.
using Microsoft.Xna.Framework;

namespace ProjectMercury
{
    public interface IEffectsManager : IGameComponent
    {
    }
}
