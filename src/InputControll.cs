using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mouse and touch input in one place. The touch state is indexed by finger id.
/// </summary>
public static class InputControll {

	public static Vector2[] start_pos = new Vector2[20];
	public static bool[] ended = new bool[20];

	public static bool getMouseDown(int button){
		return Input.GetMouseButtonDown(button);
	}

	public static bool getMouse(int button){
		return Input.GetMouseButton(button);
	}

	public static Vector3 getMousePosition(){
		return Input.mousePosition;
	}

	/// <summary>
	/// The current touches as (x, y, finger id). Each call also records where a new touch began and
	/// whether a touch ended in this frame.
	/// </summary>
	public static List<Vector3> GetTouchArray(){

		List<Vector3> touches = new List<Vector3>();

		for(int i = 0; i < Input.touchCount; i++){
			Touch touch = Input.GetTouch(i);
			if(touch.phase == TouchPhase.Began){
				start_pos[touch.fingerId] = touch.position;
			}
			ended[touch.fingerId] = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			touches.Add(new Vector3(touch.position.x, touch.position.y, touch.fingerId));
		}

		return touches;
	}

	public static Vector2 toVector2(Vector3 v){
		return new Vector2(v.x, v.y);
	}
}
