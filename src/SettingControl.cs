/*
 * Sets the static isSetLoginMenu flag in Start and can show a greeting built from the stored
 * userName.
 */
using UnityEngine;
using UnityEngine.UI;


public class SettingControl : MonoBehaviour {
	
	public static bool isSetLoginMenu;
	public GameObject FBLoggedIn;
	public GameObject FBNotLogin;


	void Start () {
		isSetLoginMenu = true;
		
	}
	
	// Update is called once per frame
	void Update () {

	}

	private void DisplayUserName () {
		GameObject.Find ("TextName").GetComponent<Text> ().text = "Hi, " + PlayerPrefs.GetString ("userName");
	}



}
