using UnityEngine;
using System.Collections;

/// <summary>
/// Entry in the friend invite list; its selection follows the checkbox state.
/// </summary>
public class FriendSelectItem : MonoBehaviour
{
	public bool IsSelected{get; private set;}

	private UITexture _texture;
	private UILabel _name;
	private UICheckbox _cb;
	
	[HideInInspector]
	public string FacebookId;

	// Use this for initialization
	void Start ()
	{
	
	}

	/// <summary>
	/// The checkbox handler is taken off before it is added, so re-enabling keeps one subscription.
	/// </summary>
	void OnEnable(){
		_texture = GetComponentInChildren<UITexture>();
		_name = GetComponentInChildren<UILabel>();
		_cb = GetComponent<UICheckbox>();
		if(_cb != null){
			_cb.onStateChange -= OnActivateDelegate;
			_cb.onStateChange += OnActivateDelegate;
		}
	}
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void setSelect(bool state){
		_cb.isChecked = state;
	}

	public void SetName(string name){
		_name.text = name;
	}
	
	public void SetAvatar(string url){
		StartCoroutine(LoadingProfileImage(url));
	}
	
	IEnumerator LoadingProfileImage(string url){
		// The avatar is set only after the download finishes; until then the texture stays as it
		// was.
		WWW www = new WWW(url);
		yield return www;
		_texture.mainTexture = www.texture;
	}

	void OnActivateDelegate(bool isActive)
	{
		IsSelected = isActive;
	}
}
