// Stand-in for Cinemachine: CinemachineDollyCart, which keeps its path position. Not Cinemachine's code;
// written from the game's calls.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineDollyCart : MonoBehaviour
    {
        public float m_Position;
    }
}
