/*
 * Keeps a trigger floor under the main camera at height zero, kills the player who lands on it
 * while jumping or hit by the boss, and counts monster ragdolls that fall onto it toward a quest.
 */
using UnityEngine;

public class FloorController : MonoBehaviour {

	Transform _mainCamera;

	void Start () 
	{
		_mainCamera = Camera.main.transform;
	}

	void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "Player")
        {
			if( PlayerController._sharedInstance._playerState == PlayerController.PlayerState.Jumping || PlayerController._sharedInstance._playerState == PlayerController.PlayerState.HitByBoss )
			{
                // Until the tutorial is cleared, the tutorial death state is used instead of the
                // normal one.
                if (GameDataManager.GetIsTutorialClear())
				    PlayerController._sharedInstance.SetDieState(true);
                else
                    PlayerController._sharedInstance.SetTutorialDieState();
			}
        }
		else if( coll.tag == "MonsterRagdoll" )
		{
			GameUIController._sharedInstance._questUICtrl.ProcessQuestClear( GameManager.QuestType.DroptheCorpse, 1 );
		}
	}
	
	void Update () 
	{
		// Only x and z follow the camera, so the floor stays at ground level wherever the view
		// moves.
		transform.position = new Vector3( _mainCamera.transform.position.x, 0, _mainCamera.transform.position.z );
	}
}
