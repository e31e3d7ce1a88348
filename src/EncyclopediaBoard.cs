/*
 * Switches an encyclopedia panel between a towers board and an enemies board, keeping the two tab
 * buttons in step, and forwards page buttons to whichever board is active. Every activation after
 * Start shows the towers board, and Escape or the close button hands control back to mapSelect.
 */
using UnityEngine;

public class EncyclopediaBoard : MonoBehaviour {
	
	public MapSelect mapSelect;
	public TowersBoard towersBoard;
	public EnemiesBoard enemiesBoard;
	public UIToggleButton enemiesButton;
	public UIToggleButton towersButton;
	public GameObject buttons;
	private bool inited;
	private bool isIpad;
	// Use this for initialization
	void Start () {
		// Unity runs OnEnable before Start on first activation, so that first call returns early
		// while inited is false, and Start then calls OnEnable itself.
		inited = true;
		// An aspect ratio below 1.5 counts as the narrow layout: 1024x768 gives 1.33, so the
		// enemies button moves 80 units left.
		isIpad = Screen.width*1.0f/Screen.height<1.5f;
		if (isIpad) {

			enemiesButton.transform.localPosition+= new Vector3(-80, 0 ,0);
		}
		OnEnable ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)){
			OnCloseButtonClick();
		}
	}
	
	void OnEnable(){
		if(!inited){
			return;
		}
		ShowTowersBoard ();
	}
	
	public void HideBoards(){
		buttons.SetActive (true);
	}	
	
	void ShowEnemiesBoard(){
		NGUITools.SetActive(enemiesBoard.gameObject, true);
		NGUITools.SetActive(towersBoard.gameObject, false);
		enemiesButton.SetEnabled (false);
		towersButton.SetEnabled (true);
		towersButton.SetActive (false);

	}
	
	void ShowTowersBoard(){
		NGUITools.SetActive(enemiesBoard.gameObject, false);
		NGUITools.SetActive(towersBoard.gameObject, true);
		towersButton.SetEnabled (false);
		enemiesButton.SetEnabled (true);
		enemiesButton.SetActive (false);

	}
	
	public void OnTowersButtonClick(GameObject button){
		// The enabled flag of the clicked UIToggleButton component decides whether the click
		// counts.
		if (!button.GetComponent<UIToggleButton>().enabled) {
			return;
		}
		HideBoards();
		ShowTowersBoard ();
	}
	
	public void OnEnemiesButtonClick(GameObject button){
		if (!button.GetComponent<UIToggleButton>().enabled) {
			return;
		}
		HideBoards();
		ShowEnemiesBoard ();
	}
	
	public void OnNextButtonClick(){
		
		// Both checks run, but the Show methods keep only one board active, so only one board
		// turns the page.
		if (towersBoard.gameObject.activeSelf){
			towersBoard.OnNextButtonClick();
		}
		
		if (enemiesBoard.gameObject.activeSelf){
			enemiesBoard.OnNextButtonClick();
		}
	}
	
	public void OnPrevButtonClick(){
		
		if (towersBoard.gameObject.activeSelf){
			towersBoard.OnPrevButtonClick();
		}
		if (enemiesBoard.gameObject.activeSelf){
			enemiesBoard.OnPrevButtonClick();
		}
	}
	

	
	public void OnCloseButtonClick(){
		mapSelect.HideEncyclopediaBoard();
	}
}
