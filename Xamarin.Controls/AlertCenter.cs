/*
 * Shows queued alerts, each with a title, body and image, one at a time in a translucent overlay
 * window pinned to the top of the screen. Init must run first: it builds the NotificationView,
 * wraps it in a FrameLayout added to the window manager, and creates the handler. PostMessage
 * enqueues a message and, when nothing is showing, calls ShowMessages, which dequeues one, slides
 * it in and schedules a CloseTask. That task posts to AlertCenterHandler, which calls Dismiss, and
 * Dismiss's delayed ContinueAction hides the views, clears active and calls ShowMessages for the
 * next message. The active flag is the shared state that keeps a new message from replacing the
 * one on screen.
 */
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Util;
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.App;
using Android.Content.Res;
using Android.Views.Animations;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Xamarin.Controls
{
	
	public class AlertCenter
	{
		internal NotificationView statusBarView;
		/// <summary>
		/// Set by ShowMessages when it dequeues a message, and cleared by ContinueAction or by
		/// ShowMessages on an empty queue; PostMessage starts the display chain only while it is
		/// false.
		/// </summary>
		internal bool active = false;
		Queue<AlertMessage> messages;

		internal ViewGroup viewGroup;
		Context context;
		public Handler handler;

		public TimeSpan TimeToClose {get;set;}

		/// <summary>
		/// The constructor is private, so Default is the only way to get an instance, and
		/// OnTouchListener reaches viewGroup through it.
		/// </summary>
		static AlertCenter defaultAlertCenter;

		AlertCenter ()
		{
			messages = new Queue<AlertMessage> ();
			TimeToClose = new TimeSpan (0, 0, 0, 3, 0); // 3 seconds
		}

		/// <summary>
		/// Init AlertCenter this function programatically set configuration to show NotificationView</summary>
		/// <param name="context">Current context of Android app</param>
		public void Init(Context context)
		{
			SetContext (context);

			// Get the WindowManager for the Activity
			var windowManager = context.GetSystemService (Context.WindowService).JavaCast<IWindowManager> ();
			var display = windowManager.DefaultDisplay;

			// Compute the height of the notification window from the screen density
			var metrics = new DisplayMetrics();
			display.GetMetrics(metrics);
			// For example, at density 2.0 topBarHeight is 50 px and viewHeight is 100 px, so the
			// window is 50 dp tall.
			float topBarHeight = 25 * metrics.Density;
			float viewHeight = 25 * metrics.Density + topBarHeight;


			statusBarView = new NotificationView(context);

			// Enable to pass clicks to views behind this view.
			var windowManagerLayoutParams = new WindowManagerLayoutParams(ViewGroup.LayoutParams.MatchParent, (int)viewHeight, WindowManagerTypes.SystemAlert,
				WindowManagerFlags.NotFocusable | WindowManagerFlags.NotTouchModal, 
				Format.Translucent);
			// The same params object is used for the view inside the FrameLayout and for the
			// window, so both get the computed height and top gravity.
			windowManagerLayoutParams.Gravity = GravityFlags.Top;
		
			statusBarView.SetOnTouchListener(new OnTouchListener ());
			
			// Register the NotificationView in the view hierarchy.
			statusBarView.Visibility = ViewStates.Invisible; // hide my status bar after calling this class
			// Both views start invisible, so adding the window shows nothing until ShowMessages
			// makes them visible.
			viewGroup = new FrameLayout (context);
			viewGroup.Visibility = ViewStates.Invisible;

			viewGroup.AddView (statusBarView, windowManagerLayoutParams);
			windowManager.AddView (viewGroup, windowManagerLayoutParams);

			// Init must precede the first PostMessage, since ShowMessages uses statusBarView and
			// CloseTask sends to this handler.
			handler = new AlertCenterHandler(this);
		}

		public static AlertCenter Default
		{
			get {
				if (defaultAlertCenter == null) 
				{
					defaultAlertCenter = new AlertCenter ();
				}

				return defaultAlertCenter;
			}
		}

		public void SetContext(Context context)
		{
			this.context = context;
		}

		/// <summary>
		/// resourceId goes to SetImageResource; a null action means a touch only hides the alert.
		/// </summary>
		public void PostMessage(string title, string message, int resourceId, Action action = null)
		{
			messages.Enqueue (new AlertMessage (title, message, resourceId, action));
			
			if (active)
				return;

			ShowMessages ();
		}

		public void Dismiss()
		{
			// The view slides out over 500 ms, and ContinueAction is posted with the same 500 ms
			// delay so it runs after the animation ends.
			Animation animation = AnimationUtils.LoadAnimation(context, Android.Resource.Animation.SlideOutRight);
			animation.Duration = 500;

			statusBarView.StartAnimation (animation);
			statusBarView.PostDelayed (new ContinueAction(this), 500);
		}

		public void ShowMessages()
		{
			// Clearing active on an empty queue ends the chain, so the next PostMessage starts it
			// again.
			if (messages.Count < 1) 
			{
				active = false;
				return;
			}

			active = true;
			AlertMessage message = messages.Dequeue ();
			statusBarView.TitleTextView.Text = message.Title;
			statusBarView.BodyTextView.Text = message.Message;
			statusBarView.imageView.SetImageResource (message.Image);
			statusBarView.Action = message.Action;

			// The views are made visible again only after ContinueAction or a touch hid them.
			if (statusBarView.Visibility == ViewStates.Invisible)
			{
				viewGroup.Visibility = ViewStates.Visible;
				statusBarView.Visibility = ViewStates.Visible;
			}

			Animation animation = AnimationUtils.LoadAnimation(context, Android.Resource.Animation.SlideInLeft);
			animation.Duration = 500;
			// FillAfter keeps the view at the animation's end position once the slide-in finishes.
			animation.FillAfter = true;
			statusBarView.StartAnimation (animation);

			//Init new timer and wait TimeToClose to close this alert view
			Timer timer = new Timer ();
			// The timer fires on a background thread, so CloseTask only posts to the handler;
			// Dismiss then runs on the thread that called Init, where touching views is allowed. A
			// new Timer is created per message; CloseTask cancels it, which ends its thread.
			timer.Schedule(new CloseTask(this, timer), (long)TimeToClose.TotalMilliseconds);

		}

		/// <summary>
		/// Write-only; replaces the white background set in the NotificationView constructor with
		/// the given color and the same 7 px corner radius. It uses statusBarView, so it needs Init
		/// first.
		/// </summary>
		public Android.Graphics.Color BackgroundColor {
			set 
			{
				var drawable = new PaintDrawable();
				drawable.Paint.Color = value;
				drawable.SetCornerRadius(7);
				statusBarView.SetBackgroundDrawable(drawable);
			}
		}


	}

	public class NotificationView : RelativeLayout
	{
		private PaintDrawable drawable;
		public Action Action {get;set;}

		public ImageView imageView;
		public TextView BodyTextView;
		public TextView TitleTextView;

		public NotificationView (Context context) : base (context)
		{

			// Create background
			drawable = new PaintDrawable();
			drawable.Paint.Color = Android.Graphics.Color.White;
			drawable.SetCornerRadius(7);
			this.SetBackgroundDrawable(drawable);

			//Create ImageView
			imageView = new ImageView (context);
			// These fixed ids let the RelativeLayout rules below refer to sibling views.
			imageView.Id = 8001;
			this.AddView (imageView);

			// Create TitleTextView
			RelativeLayout.LayoutParams titleParams = new RelativeLayout.LayoutParams (WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
			titleParams.AddRule (LayoutRules.RightOf, imageView.Id);

			TitleTextView = new TextView (context);
			TitleTextView.SetTextColor (Android.Graphics.Color.Black);
			TitleTextView.SetTypeface (null, TypefaceStyle.Bold);
			TitleTextView.Id = 8002;
			this.AddView (TitleTextView, titleParams);


			// Create TextView
			var bodyParams = new RelativeLayout.LayoutParams (WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent);
			bodyParams.AddRule (LayoutRules.RightOf, imageView.Id);
			bodyParams.AddRule (LayoutRules.AlignBottom, imageView.Id);
			// The body sits right of the image and below the title, with its bottom aligned to the
			// image's bottom.
			bodyParams.AddRule (LayoutRules.Below, TitleTextView.Id);

			BodyTextView = new TextView (context);
			BodyTextView.Id = 8003;
			BodyTextView.SetTextColor (Android.Graphics.Color.Black);
			this.AddView (BodyTextView, bodyParams);
		}


	}

	class OnTouchListener : Activity, View.IOnTouchListener
	{
		public OnTouchListener()
		{
			
		}
		
		public bool OnTouch(View v, MotionEvent e)
		{
			// The cast relies on this listener being attached only to a NotificationView, as Init
			// does.
			NotificationView view = (NotificationView)v;

			if (view.Action != null)
				view.Action.Invoke ();

			v.Visibility = ViewStates.Invisible;

			AlertCenter.Default.viewGroup.Visibility = ViewStates.Invisible;

			// Returning false leaves the touch unconsumed. Hiding here neither dequeues nor clears
			// active, so the scheduled close still runs Dismiss and ContinueAction.
			return false;
		}
	}

	/// <summary>
	/// Holds one queued alert until ShowMessages copies its fields onto the NotificationView.
	/// </summary>
	class AlertMessage
	{
		public AlertMessage(string title, string message, int resourceId, Action action)
		{
			Title = title;
			Message = message;
			Image = resourceId;
			Action = action;
		}

		public string Title {get;set;}
		public string Message {get;set;}
		public int Image {get;set;}
		public Action Action {get;set;}
	}

	class CloseTask : TimerTask
	{
		AlertCenter alertCenter;
		Timer timer;

		public CloseTask(AlertCenter alertCenter, Timer timer)
		{
			this.alertCenter = alertCenter;
			this.timer = timer;
		}
		
		// Code to execute when thread runs.
		public override void Run() 
		{
			// The message carries no data; AlertCenterHandler only calls Dismiss when it arrives.
			alertCenter.handler.SendMessage(new Message());
			timer.Cancel();
		}
	}

	class AlertCenterHandler : Handler
	{
		AlertCenter alertCenter;

		public AlertCenterHandler(AlertCenter alertCenter)
		{
			this.alertCenter = alertCenter;
		}

		public override void HandleMessage (Message msg)
		{
			alertCenter.Dismiss();
		}
	}

	class ContinueAction : TimerTask
	{
		AlertCenter alertCenter;

		public ContinueAction(AlertCenter alertCenter)
		{
			this.alertCenter = alertCenter;
		}

		public override void Run() 
		{
			// Runs on the view's thread through PostDelayed; hiding both views and clearing active
			// before ShowMessages lets the next queued message show, or stops the chain when none
			// is left.
			alertCenter.statusBarView.Visibility = ViewStates.Invisible;
			alertCenter.viewGroup.Visibility = ViewStates.Invisible;
			alertCenter.active = false;
			alertCenter.ShowMessages ();
		}
	}
}
