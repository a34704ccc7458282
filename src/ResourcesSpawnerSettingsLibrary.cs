/*
 * Copies the preset chosen in NewGameSettings.s_currentGameSettings into ResourcesSpawner through
 * its two settings properties: one preset for resource amount and one for neutral amount. Spawn
 * reads those properties, so LoadSettings takes effect only if it runs before Spawn.
 */
using UnityEngine;

public class ResourcesSpawnerSettingsLibrary : MonoBehaviour
{
    [SerializeField] private ResourcesSpawner m_resourcesSpawner;
    
    [Space(10)]
    [Header("Resources settings")]
    [SerializeField] private ResourcesSpawnerSettings m_sparseResources;
    [SerializeField] private ResourcesSpawnerSettings m_standardResources;
    [SerializeField] private ResourcesSpawnerSettings m_abundandResources;
    [Space(10)]
    [SerializeField] private ResourcesSpawnerSettings m_demoResources;
    
    [Space(10)] [Header("Neutrals settings")] [SerializeField]
    private NeutralsSpawnSettings m_noNeutrals;
    [SerializeField] private NeutralsSpawnSettings m_standardNeutrals;
    [SerializeField] private NeutralsSpawnSettings m_alotNeutrals;
    [Space(10)]
    [SerializeField] private NeutralsSpawnSettings m_demoNeutrals;
    
    public void LoadSettings()
    {
        // An enum value with no case here leaves the spawner's current resource settings
        // unchanged.
        switch (NewGameSettings.s_currentGameSettings.resourcesAmount)
        {
            case ResourcesAmmount.SPARSE:
                m_resourcesSpawner.resourceSpawnSettins = m_sparseResources;
                break;
            case ResourcesAmmount.STANDARD:
                m_resourcesSpawner.resourceSpawnSettins = m_standardResources;
                break;
            case ResourcesAmmount.ABUNDANT:
                m_resourcesSpawner.resourceSpawnSettins = m_abundandResources;
                break;
            case ResourcesAmmount.DEMO:
                m_resourcesSpawner.resourceSpawnSettins = m_demoResources;
                break;
            default:
                break;
        }
        
        // The neutral preset is chosen independently of the resource preset, with the same rule:
        // an unmatched value keeps what the spawner already has.
        switch (NewGameSettings.s_currentGameSettings.neutralsSettings)
        {
            case NeutralsAmmount.NONE:
                m_resourcesSpawner.neutralsSettings = m_noNeutrals;
                break;
            case NeutralsAmmount.STANDARD:
                m_resourcesSpawner.neutralsSettings = m_standardNeutrals;
                break;
            case NeutralsAmmount.ALOT:
                m_resourcesSpawner.neutralsSettings = m_alotNeutrals;
                break;
            case NeutralsAmmount.DEMO:
                m_resourcesSpawner.neutralsSettings = m_demoNeutrals;
                break;
            default:
                break;
        }
    }
}
