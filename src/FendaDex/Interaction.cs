/*
 * Follows one touch or mouse press from start to release. MonitorTouch sets the shared
 * TPInteractionLib.singleInteractionInCourse flag and starts a coroutine on the given
 * MonoBehaviour. The coroutine samples the position every frame, calls moved after each sample and
 * calls ended once the input stops.
 */
using UnityEngine;
using System.Collections;

namespace FendaDex
{
	public class Interaction
	{
		public delegate void InteractionCallback(Interaction interaction);

		public Vector2 position { get; private set; }
		public Vector2 initialPosition { get; private set; }
		public float distance;
		public InteractionType type;
		public Touch touch;

		private float _duration;
		public float duration
		{
			get { return this._duration; }
		}

		private float tapThreshold = 0.01f;
		/// <summary>
		/// Counts as a tap when total movement is under 1% of the screen on each axis; on a
		/// 1920x1080 screen that means under 19.2 pixels across and under 10.8 pixels down.
		/// </summary>
		public bool tap
		{
			get 
			{
				float xDif = Mathf.Abs( (this.position - this.initialPosition).x );
				float yDif = Mathf.Abs( (this.position - this.initialPosition).y );

				float devicewXDif = xDif/Screen.width;
				float devicewYDif = yDif/Screen.height;

				return (devicewXDif < this.tapThreshold && devicewYDif < this.tapThreshold);
			}
		}




		public Interaction( Vector2 position_, InteractionType type_, Touch touch_ )
		{
			this.position = position_;
			this.type = type_;
			this.touch = touch_;

			this._duration = 0;
		}

		public void MonitorTouch( MonoBehaviour mb, InteractionCallback moved, InteractionCallback ended )
		{
			TPInteractionLib.singleInteractionInCourse = true;
			mb.StartCoroutine( this.WatchInteraction(moved, ended) );
		}

		private IEnumerator WatchInteraction( InteractionCallback moved, InteractionCallback ended )
		{
			if( this.type.Equals(InteractionType.touch) )
			{
				this.initialPosition = Input.GetTouch(0).position;

				while( Input.touchCount > 0 )
				{
					this.position = Input.GetTouch(0).position;

					moved( this );

					yield return new WaitForSeconds(Time.deltaTime);
					// Duration grows by one frame time after each wait, so it adds up the frame
					// times of the samples taken.
					this._duration += Time.deltaTime;
				}

				ended( this );
				TPInteractionLib.singleInteractionInCourse = false;
			}

			if( this.type.Equals(InteractionType.click) )
			{
				this.initialPosition = Input.mousePosition;

				while( Input.GetKey(KeyCode.Mouse0) )
				{
					this.position = Input.mousePosition;

					moved( this );

					yield return new WaitForSeconds(Time.deltaTime);
					this._duration += Time.deltaTime;
				}

				// In the click branch the flag is cleared before ended runs, the reverse of the
				// touch branch, so ended handlers see it false here and true there.
				TPInteractionLib.singleInteractionInCourse = false;
				ended( this );
			}
		}
	}
}
