/*
 * Opens a privacy page in the browser when a left click's world point hits this object's own 2D
 * collider.
 */
using UnityEngine;

public class Title_PrivacyLink : MonoBehaviour {

    Vector2 tp;
    Collider2D col;
	
    void Update() {
        if(Input.GetMouseButtonDown(0)) {
            tp = (Vector2)Camera.main.ScreenToWorldPoint(Input.mousePosition);
            col = Physics2D.OverlapPoint(tp);
            if(col != null) {
                if(col.gameObject == this.gameObject) {
                    Application.OpenURL("https://studio.example/unity/privacy");
                }
            }
        }

    }

}
