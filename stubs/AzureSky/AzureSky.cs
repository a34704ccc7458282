// Stand-in for UnityEngine.AzureSky (Azure[Sky] asset): the two classes missing from src/UnityEngine/AzureSky.
// No sky is drawn. Not the asset's code; written from the game's calls.
namespace UnityEngine.AzureSky
{
    public class AzureTimeController : MonoBehaviour
    {
        public void SetTimeline(float value)
        {
        }
    }

    public class AzureSkyProfile : ScriptableObject
    {
    }
}
