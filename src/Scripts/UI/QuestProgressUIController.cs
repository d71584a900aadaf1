/*
 * Shows a progress panel for a quest slot by copying that slot's quest text and clear/required
 * counts into it. It then restacks every panel shown so far, with the newest lowest on screen.
 * PlayQuestProgressUI and QuestProgressUIOff share the index list of shown slots: the first adds
 * to it, and the second moves those panels down to y -80 and empties it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuestProgressUIController : MonoBehaviour
{
	public GameObject[] _questProgressUI;

	private List<int> _enabledIndexList = new List<int>();
	
	public void PlayQuestProgressUI( int slotIndex)
	{
		_questProgressUI[slotIndex].transform.Find( "QuestScript").GetComponent<Text>().text = GameUIController._sharedInstance._questUICtrl._questSlotUIObj[slotIndex].transform.Find( "QuestProgressUI/QuestText" ).GetComponent<Text>().text;
		
		int clearCount = GameDataManager.GetQuestClearCount( slotIndex);
		int requiredCount = GameDataManager.GetQuestRequiredCount( slotIndex);
		_questProgressUI[slotIndex].transform.Find( "ProgressText").GetComponent<Text>().text = clearCount + " / " + requiredCount;
		
		
		// The newest slot takes position 0. Showing the same slot again before QuestProgressUIOff
		// adds a second entry for it.
		_enabledIndexList.Insert( 0, slotIndex);
		for( int i = 0; i < _enabledIndexList.Count; i ++)
		{
			int index = _enabledIndexList[i];
			
			clearCount = GameDataManager.GetQuestClearCount( index);
			requiredCount = GameDataManager.GetQuestRequiredCount( index);
			// Each listed panel plays a clear or progress sound on every call, so two shown panels
			// give two sounds.
			if(  clearCount >= requiredCount)
			{
				_questProgressUI[index].transform.Find( "GlowImage").gameObject.SetActive( true);

                AudioManager.GetSharedInstance().PlayAudioSource("Quest Clear");
            }
			else
			{
				_questProgressUI[index].transform.Find( "GlowImage").gameObject.SetActive( false);

                AudioManager.GetSharedInstance().PlayAudioSource("Quest Progress");
            }

			// Local y grows by 100 per list position: position 0 goes to 50, position 2 to 250.
			iTween.MoveTo( _questProgressUI[index].gameObject, iTween.Hash( "y", 50 + (i*100), "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad.ToString()));
		}
	}
	
	
	public void QuestProgressUIOff()
	{
		for( int i = 0; i < _enabledIndexList.Count; i ++)
		{
			int index = _enabledIndexList[i];
			// The glow is hidden 0.5 s later, which matches the slide time, so it stays visible
			// while moving.
			StartCoroutine( EffectOff( _questProgressUI[index].transform.Find( "GlowImage").gameObject));
			iTween.MoveTo( _questProgressUI[index].gameObject, iTween.Hash( "y", -80, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuad.ToString()));
		}
		// Emptying the list makes the next PlayQuestProgressUI start again at y 50.
		_enabledIndexList.Clear();
	}
	
	IEnumerator EffectOff( GameObject effectObj)
	{
		yield return new WaitForSeconds( 0.5f);
		effectObj.gameObject.SetActive( false);
	}
}
