/*
 * Runs a corner joystick or static button drawn as a GUITexture, and it also runs in edit mode.
 * Each frame GetInput reads touches from InputControll. The first touch that started close enough
 * to the control's centre (bottom-left, or bottom-right if `right`) claims it. A non-static
 * control turns that touch's offset into `position` inside the unit disk. Touches that were not
 * claimed stay in `touchs_not_in_range` for other code. `position_current` eases toward
 * `position`, and the texture is redrawn when the screen size, the input or the easing changes.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ButtonControll : MonoBehaviour {

	public Vector2 position = Vector2.zero;
	private Vector2 position_current = Vector2.zero;
	
	float pix_diameter = 300f;
	float width = 0;
	float height = 0;
	
	public bool right = false;
	public bool isStatic;

	public bool isPressed; 
	
	/******* send touch input which is not in range of joystick 
	 * 
	 */
	[HideInInspector]
	public List<Vector3> touchs_not_in_range;
	[HideInInspector]
	public bool touch_not_in_range_end;

	// Use this for initialization
	void Start () {
		position_current = position;
		Update();
	}
	
	// Update is called once per frame
	void Update () {
		// A moving knob forces a redraw.
		bool at_rest = position_current == position;
		// Eases at an 11·dt fraction per frame.
		position_current = Vector2.Lerp(position_current, position, Time.unscaledDeltaTime*11f);
		if (UpdateScreenSize() || GetInput() || !at_rest)
		{
			UpdateGUIPosition();
		}
	}

	bool GetInput(){
		position = Vector2.zero;
		
		List<Vector3> my_touch = InputControll.GetTouchArray();
		touchs_not_in_range = my_touch;
		touch_not_in_range_end = false;
	
		isPressed = false;

		// While paused, the control fades to its idle colour and reports no movement.
		if (Time.timeScale == 0)
		{
			Color old = GetComponent<GUITexture>().color;
			Color new_color = new Color(1f, 1f, 1f, 26f/255f);
			GetComponent<GUITexture>().color = Color.Lerp(old, new_color, Time.unscaledDeltaTime*8f);
			return false;
		}
		
		float radius = pix_diameter/2f;

		bool move = false;

		Vector2 centre;
		if (right)
		{
			centre = new Vector2(width - pix_diameter/2f, pix_diameter/2f);
		}
		else
		{
			centre = new Vector2(pix_diameter/2f, pix_diameter/2f);
		}
		for (int i=0; i<my_touch.Count; i++)
		{
			float distnace_old = Vector2.Distance(InputControll.start_pos[(int)my_touch[i].z], centre);
			float distnace = Vector2.Distance(InputControll.toVector2(my_touch[i]), centre);

			// Claim radius example: on a 1920×1080 screen, pix_diameter ≈ 444.4 and radius ≈
			// 222.2, so the limit is 960 − 222.2 − 64 ≈ 673.8 px from the centre.
			if (distnace_old < (width/2f - radius - width/30f) && !isPressed)
			{
				isPressed = true;
				if (!isStatic)
				{
					if ( distnace > radius)
					{
						// Outside the radius the offset is normalised to length 1; inside it is
						// divided by the radius, so `position` always stays within the unit disk.
						position = (InputControll.toVector2(my_touch[i]) - centre).normalized;
					}
					else
					{
						position = (InputControll.toVector2(my_touch[i]) - centre)/radius;
					}
					move = true;
				}
				touchs_not_in_range.Remove(my_touch[i]);
			}
		}
		if (touchs_not_in_range.Count != 0)
		{
			if (InputControll.ended[(int)touchs_not_in_range[0].z])
			{
				touch_not_in_range_end = true;
			}
		}

		Color old2 = GetComponent<GUITexture>().color;
		if (isPressed && isStatic)
		{
			Color new_color = new Color(1f, 0.0f, 0.0f, 40f/255f);
			GetComponent<GUITexture>().color = Color.Lerp(old2, new_color, Time.unscaledDeltaTime*25f);
		}
		else
		{
			Color new_color = new Color(1f, 1f, 1f, 26f/255f);
			GetComponent<GUITexture>().color = Color.Lerp(old2, new_color, Time.unscaledDeltaTime*8f);
		}

		return move;
	}

	bool UpdateScreenSize()
	{
		bool size_changed = false;
		if (Screen.width != width)
		{
			size_changed = true;
		}
		else if (Screen.height != height)
		{
			size_changed = true;
		}
		
		width = Screen.width;
		height = Screen.height;
		
		
		if (size_changed)
		{
			// The diameter scales with screen height, giving 300 px at a height of 729.
			pix_diameter = Screen.height * 300f/729f;
			
			Rect rec = GetComponent<GUITexture>().pixelInset;
			
			rec.width = pix_diameter/3f;
			rec.height = pix_diameter/3f;
			
			GetComponent<GUITexture>().pixelInset = rec;
		}
		return size_changed;
	}

	void UpdateGUIPosition(){

		// d is a third of the diameter, so position −1..1 maps the knob's corner to 0..2d. At
		// rest, the knob (d wide) is centred at 1.5d, which is the same centre GetInput uses.
		float d = pix_diameter/2f*2f/3f;
		
		Rect p = GetComponent<GUITexture>().pixelInset;
		
		p.x = (position_current.x + 1f)*d;
		p.y = (position_current.y + 1f)*d;

		if (right)
		{
			p.x += width - pix_diameter;
		}
		
		GetComponent<GUITexture>().pixelInset = p;
	}
}
