/*
 * Slider that raises OnTouchEnd when TriggerTouchEnd is called and clears isTouchDown only after
 * the handlers run.
 */
using System;
using Xamarin.Forms;

namespace GarriNia{
	public class Slider : Xamarin.Forms.Slider {

		public event EventHandler OnTouchEnd;

		public bool isTouchDown;
		public double androidProgress;

		public Slider(){
			isTouchDown = false;
		}

		public void TriggerTouchEnd(){
			if(OnTouchEnd!=null)
				this.OnTouchEnd(this,EventArgs.Empty);
			isTouchDown = false;
		}
	}
}
