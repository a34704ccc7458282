/*
 * Castle element showing worker count against worker places, plus progress toward the next worker.
 * The text is the localized label followed by count/places. The bar is passedTimeToWorker over
 * timeToNextWorker, so 3 of 12 gives 0.25.
 */
using UnityEngine;

public class NewWorkerGUI:BuildingInfoElement
{
  public override void UpdateInfo()
  {

    base.UpdateInfo();
    // The Castle cast is used only while the object is active, which CheckVisability ties to a
    // finished castle.
    if(gameObject.activeSelf)
    {
      (m_text as TMPro.TMP_Text).text = m_localizedText.text+" "+WorkerManager.instance.workerCount.ToString()+"/"+ResourceManager.instance.workerPlaces.ToString();
      var castle = m_currentBuilding as Castle;
      m_bar.Set(castle.passedTimeToWorker/castle.timeToNextWorker, false);
    }
  }
  protected override void CheckVisability()
  {
    gameObject.SetActive(m_currentBuilding.isBuild && (m_currentBuilding.type == BuildingType.CASTLE));
  }
}
