using UnityEngine;

public class TestScript2 : MonoBehaviour
{

	// Use this for initialization
	void Awake ()
	{
	}
	
	/// <summary>
	/// Empty, but public so TestScript can call it after AddComponent.
	/// </summary>
	public void TestCall(){
	}

	void Start ()
	{
	}
}
