using UnityEngine;

public class Toggle : MonoBehaviour {
    public GameObject _OnObj;
    public GameObject _OffObj;
    public bool _On;
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Flips between two objects. _On must match the initially shown object, because their state is
    /// never read.
    /// </summary>
    public void OnClick()
    {
        if(_On==true)
        {
            _OnObj.SetActive(false);
            _OffObj.SetActive(true);
        }
        else
        {
            _OnObj.SetActive(true);
            _OffObj.SetActive(false);
        }
        _On = !_On;
    }
}
