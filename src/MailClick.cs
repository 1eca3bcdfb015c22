/*
 * Passes the assigned object to the MailBox's MailList when clicked.
 */
using UnityEngine;

public class MailClick : MonoBehaviour {

	public GameObject go ;

	public void onClick(){
		if(go != null){
			GameObject.Find("MailBox").GetComponent<MailList>().clickMail(go);
		}
	}
}
