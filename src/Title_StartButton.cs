using UnityEngine;

public class Title_StartButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnTap()
    {
        // Loads the "Game" scene through the shared scene changer; Common.instance must already
        // exist.
        Common.instance.sceneChanger.start("Game",true);
    }

}
