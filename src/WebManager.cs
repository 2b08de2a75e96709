/*
 * Draws the public step message as a red on-screen label through Unity's immediate-mode GUI, as
 * one part of a larger component.
 */
using UnityEngine;
using UnityEngine.UI;
using SocketIO;

public partial class WebManager : MonoBehaviour {
	private SocketIO.SocketIOComponent socket;
	public string _stepString = string.Empty;
	private Rect _guiLabelsize = new Rect (10, 80, 300, 40); 
	private Rect _guiAnglesize = new Rect (10, 60, 300, 40);  
	private float waitingTime = 0f;
	private float waitingTempTime = 0f;
	private bool requestPvpRevege = false;
	private bool isExistOtherPlayer = false;

	void OnGUI() { 
		GUI.color = Color.red;
		// Clearing the message to empty hides the label on the next GUI pass.
		if (_stepString != string.Empty) {
			GUI.Label (_guiLabelsize, _stepString);
		}
	}

}
