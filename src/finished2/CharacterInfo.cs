/*
 * Records which overlay tile a character currently occupies.
 */
using UnityEngine;

namespace finished2
{
    public class CharacterInfo : MonoBehaviour
    {
        public OverlayTile standingOnTile;
    }
}
