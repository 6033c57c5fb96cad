/*
 * A Xamarin.Forms view for one photo card that turns taps and pans on its filter box into card
 * events. Taps step an image filter index and raise OnActionFilter, and pans raise onActionDrag
 * with the card index, a drag state and a position built from the card's bounds plus the pan
 * offset. The gestureAction field is shared by the tap and pan handlers, so a tap that follows a
 * drag is read against the state the pan left behind. Image buttons toggle a like icon or raise
 * SNS and share events. SetAction attaches the recognizers, and ClearAction removes them, slides
 * the card back to the origin and resets its rotation.
 */
using System;

using Xamarin.Forms;
using torvemex.libs.view;
using torvemex.src.main.views.parts;
using torvemex.src.main.views;

namespace torvemex.page.main.view
{
	public partial class mainPhotoView : ContentView, IDisposable
	{
		#region -- public member --
		/// <summary>
		/// Sent as the first argument of each onActionDrag so the listener can tell which card
		/// moved.
		/// </summary>
		public int index = 0;

		public double rot = 0.0;

		public double per = 0.0;

		public uint color = 0x00000000;



		//ドラック用変数
		double sx = 0;
		double sy = 0;
		/// <summary>
		/// px and py hold the last computed drag position and go out with every onActionDrag;
		/// dragParamClear does not reset them, so a completion event still reports the last running
		/// position.
		/// </summary>
		double px = 0;
		double py = 0;

		/// <summary>
		/// These flags mirror the icon state and are written by the snsXxIconOnOff methods.
		/// </summary>
		public bool on_off_tw = false;
		public bool on_off_fb = false;
		public bool on_off_fv = false;

		public string shareComment = null; 
		#endregion

		#region -- public member prop --
		public byte[] FilterData { get; set; }
		public int	  FilterBlendType { get; set; }
		public double FilterBlendAlpha { get; set; }
		public byte[] PhotoData { get; set; }
		public byte[] Thumbnail { get; set; }
		//フォトスタート時True フォトローテーション時はFalse
		public bool Control { get ; set ; }
		#endregion

		public string photoPath = null;
		public Rectangle photoPosition;
		public bool photoBrank = false;

		private string dateText;
		private string addressText;

		private int filterDateType = FILTER_DATE_DEFULT;
		private int filterImgType  = FILTER_IMG_DEFULT;

		/// <summary>
		/// Drag states, passed as the second argument of onActionDrag and kept in gestureAction.
		/// </summary>
		public const int ACTION_DRAG_NONE  = 0;
		public const int ACTION_DRAG_START = 1;
		public const int ACTION_DRAG_RUNNING = 2;
		public const int ACTION_DRAG_CANCEL = 3;
		public const int ACTION_DRAG_COMP = 4;

		public const int FILTER_NONE = 0;
		public const int FILTER_DATE_DEFULT = 1;
		public const int FILTER_IMG_DEFULT = 0;
		public const int FILTER_DATE_MAX = 3;
		public const int FILTER_IMG_MAX  = 3;

		/// <summary>
		/// Input is accepted only while shorter than this, so a stored comment holds at most 19
		/// characters.
		/// </summary>
		public const int EDITEOR_LENGTH  = 20;

		#region -- instance member --
		int gestureAction = 0;

		/// <summary>
		/// dragSave is the offset seen on the previous running event; dragPointSave is the offset
		/// at which onActionInterval last fired.
		/// </summary>
		Point dragSave;
		Point dragPointSave;

		/// <summary>
		/// エディタを戻す用
		/// </summary>
		string editorText;
		#endregion

		public event onActionDrag		 onActionDrag;
		public event onActionTap  		 onActionTap;
		public event onActionInterval 	 onActionInterval;
		public event onActionSNS 		 onActionSNS;
		public event onActionFilter		 OnActionFilter;
		public event onActionDate    	 onActionDate;
		public event onActionShare 	     onActionShare;


		public mainPhotoView()
		{
			InitializeComponent();

			on_off_tw = false;
			on_off_fb = false;
			on_off_fv = false;

			Control = true;

			filterDateType = FILTER_DATE_DEFULT;
			filterImgType  = FILTER_IMG_DEFULT;

			FilterData     = new byte[0];

			// Snapshot of the editor's starting text, restored when onTextChanged rejects input.
			editorText = photoView_editor_comment.Text;

			initOnImageBtn();
			initComment();

			this.Content.SizeChanged += (arg1,arg2) => {
				initBase();
			};
		}

		~mainPhotoView()
		{
		}

		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// base関連のイニシャル
		/// </summary>
		private void initBase()
		{
		}

		/// <summary>
		/// 予備のブランクのデータ
		/// </summary>
		public void initBrank()
		{
			photoBrank = true;

			// A blank card cannot be shared or commented on; the share label is greyed with alpha
			// 170.
			share.IsEnabled = false;
			share.setTextColor (0, 0, 0, 170);
			photoView_editor_comment.IsEnabled = false;
		}

		#region -- view control --
		public void SetAction()
		{
			// Clearing first keeps repeated calls from stacking recognizers; ClearAction leaves
			// Control false, and it is set back to true afterwards.
			ClearAction();
			setTapAction();
			setDragAction();

			Control = true;
		}

		public void ClearAction()
		{
			photoView_box_filter.GestureRecognizers.Clear ();
			gesture.GestureRecognizers.Clear ();

			Control = false;
			// Returns the card to its origin over 1000 ms with a bounce.
			this.TranslateTo (0, 0, 1000, Easing.BounceOut);
			clearRotate ();
		}

		private void setTapAction()
		{
			gestureAction = ACTION_DRAG_NONE;
			var t = new TapGestureRecognizer ();

			// With no drag pending, a tap advances the filter. After a completed drag it only
			// resets the state to NONE. Otherwise (start, running or cancel) it reports COMP with
			// the last px, py.
			t.Tapped += (s,e) => {
				if(gestureAction == ACTION_DRAG_NONE){
					nextImgFilter();
				}else{
					if(gestureAction != ACTION_DRAG_COMP){
						dragParamClear ();
						this.onActionDrag (index, ACTION_DRAG_COMP, px , py);
					}else{
						if(gestureAction == ACTION_DRAG_COMP){
							gestureAction = ACTION_DRAG_NONE;
						}
					}
				}
			};

			photoView_box_filter.GestureRecognizers.Add (t);

			var e2 = new TapGestureRecognizer ();
			e2.Tapped += (s,e) => {
			};

			gesture.GestureRecognizers.Add (e2);
		}

		private void setDragAction()
		{
			photoView_box_filter.GestureRecognizers.Add (makePanGesture ());
		}

		private PanGestureRecognizer makePanGesture()
		{
			var g = new PanGestureRecognizer ();

			g.PanUpdated += (s,e) => {
				switch(e.StatusType){
					case GestureStatus.Started:

						dragParamClear();

						gestureAction = ACTION_DRAG_START;
					break;

					case GestureStatus.Running:
						// Movement within ±2 on both axes is not a drag: TotalX 1.5 with TotalY -1
						// gives NONE.
						if( e.TotalX < 2 &&
						    e.TotalX > -2 &&
						    e.TotalY < 2 &&
						    e.TotalY > -2 ){

							gestureAction = ACTION_DRAG_NONE;

						}else{

							// Zero means the origin has not been captured since dragParamClear.
							// For example, with Bounds.X 40 and TotalX 25, px becomes 65.
							if(sx == 0){
								sx = Bounds.X;
								sy = Bounds.Y;
							}

							px = sx + e.TotalX;
							py = sy + e.TotalY;

							gestureAction = ACTION_DRAG_RUNNING;

							// Fires while the step since the previous event is under 50 and the
							// distance from the last firing is over 20. For example, after a fire
							// at (0,0), a previous event at (18,10) and a current one at (22,10),
							// the step is 4 and the distance is about 24.2, so it fires and
							// (22,10) becomes the new firing point.
							if( Math.Abs(dragSave.Distance( 
								new Point( e.TotalX,  e.TotalY ))) < 50 &&
								Math.Abs(dragPointSave.Distance( 
									new Point( e.TotalX,  e.TotalY ))) > 20){
								this.onActionInterval(e.TotalX,  e.TotalY);
								dragPointSave = new Point( e.TotalX,  e.TotalY );
							}

							dragSave = new Point( e.TotalX,  e.TotalY );
						}
					break;

					// Completion becomes COMP only if a real drag happened; otherwise the state
					// stays NONE.
					case GestureStatus.Completed:

						if(gestureAction == ACTION_DRAG_NONE){
							gestureAction = ACTION_DRAG_NONE;
						}else{
							gestureAction = ACTION_DRAG_COMP;
						}

						dragParamClear();
					break;

					case GestureStatus.Canceled:

						if(gestureAction == ACTION_DRAG_NONE){
							gestureAction = ACTION_DRAG_NONE;
						}else{
							gestureAction = ACTION_DRAG_CANCEL;
						}

						dragParamClear();

						// Whatever the branch above chose, a cancel leaves the state as CANCEL.
						gestureAction = ACTION_DRAG_CANCEL;
					break;

					default:
						gestureAction = ACTION_DRAG_NONE;
					break;
				}
				// Runs for every pan update, including Started and below-threshold moves.
				this.onActionDrag(index , gestureAction ,px ,py);
			};
			return g;
		}

		/// <summary>
		/// サムネイルの位置から外れたら、フォトサムネを消す。
		/// しつこいドラッグのみ、２個目は無視する。
		/// </summary>
		public void removeAction()
		{
			// Recognizers are added with the tap first, so this removes the tap recognizer first;
			// with none left, RemoveAt throws.
			photoView_box_filter.GestureRecognizers.RemoveAt (0);
		}

		private void dragParamClear()
		{
			// Only the origin is reset, because zero marks it as not yet captured.
			sx = 0;
			sy = 0;
		}

		public void setRotate(double rot)
		{
			// The C# remainder keeps its sign: 450 gives 90 and -450 gives -90.
			this.Content.RotateTo(rot % 360 , 100);
		}

		public void clearRotate()
		{
			this.Content.RotateTo(0 , 100);
		}

		public void setBoxColor(string color)
		{

		}

		public void setBoxColorRGBA(int r , int g , int b , int a)
		{

		}

		public void setBoxColorRGBAUint(uint argb)
		{

		}

		public void clearBoxColor()
		{
		}

		//TextCtrl

		public void setTextDate(string date)
		{
			dateText = date;
		}

		public string getTextDate()
		{
			return dateText;
		}

		public void setTextAddress(string addrress)
		{
			addressText = addrress;
		}

		public string getTextAddress()
		{
			return addressText;
		}
		#endregion

		#region -- photo event --

		private void initOnImageBtn()
		{
			//いいね
			imgBtn_fv.onImageBtn += (object sender, System.EventArgs args, int tag) => {
				// The like button flips local state and raises no event.
				on_off_fv = !on_off_fv;
				snsFvIconOnOff(on_off_fv);
			};
			//TW
			imgBtn_tw.onImageBtn += (object sender, System.EventArgs args, int tag) => {
				// Only raises the event; the TW and FB icons change only through snsTWIconOnOff
				// and snsFBIconOnOff.
				onActionSNS (e_SnsType.TW);
			};

			//FB
			imgBtn_fb.onImageBtn += (object sender, System.EventArgs args, int tag) => {
				onActionSNS (e_SnsType.FB);
			};

			//LINE
			imgBtn_line.onImageBtn += (object sender, System.EventArgs args, int tag) => {
				onActionSNS (e_SnsType.LINE);
			};

			//IG
			imgBtn_ig.onImageBtn += (object sender, System.EventArgs args, int tag) => {
				onActionSNS (e_SnsType.IG);
			};

			//share
			share.onImageBtn += (object sender, System.EventArgs args, int tag) => {
				onActionShare ();
			};
		}

		public void snsFvIconOnOff(bool onoff)
		{
			if(!onoff){
				imgBtn_fv.BackGroundImage = "btn_like_off";
			}else{
				imgBtn_fv.BackGroundImage = "btn_like_on";
			}
			on_off_fv = onoff;
		}

		public void snsTWIconOnOff(bool onoff)
		{
			if(!onoff){
				imgBtn_tw.BackGroundImage = "btn_tw_off";
			}else{
				imgBtn_tw.BackGroundImage = "btn_tw_on";
			}
			on_off_tw = onoff;
		}

		public void snsFBIconOnOff(bool onoff)
		{
			if(!onoff){
				imgBtn_fb.BackGroundImage = "btn_fb_off";
			}else{
				imgBtn_fb.BackGroundImage = "btn_fb_on";
			}
			on_off_fb = onoff;
		}

		/// <summary>
		///  Image スワイプ系の事を行う
		/// </summary>
		private void nextImgFilter()
		{
			// Cycles 0, 1, 2, 3, 0: at FILTER_IMG_MAX it wraps to FILTER_IMG_DEFULT.
			if(filterImgType < FILTER_IMG_MAX){
				filterImgType ++;
			}else{
				filterImgType = FILTER_IMG_DEFULT;
			}
		
			OnActionFilter(filterImgType);
		}

		public void setLabelFilter(View fView)
		{
			// Replaces the child at position 1, so layout_photoBase needs at least two children;
			// the bounds (0,0,1,1) with All flags make the new view fill the layout.
			var l = this.FindByName<exAbsoluteLayout>("layout_photoBase");

			//前のビューを削除して、次のビューを見せる。

			AbsoluteLayout.SetLayoutFlags (fView, 
			                               AbsoluteLayoutFlags.All);

			AbsoluteLayout.SetLayoutBounds (fView,
			                                new Rectangle(0,0,1,1));

			l.Children.RemoveAt (1);
			l.Children.Insert(1 ,fView);
		}

		public int getImgFilter()
		{
			return filterImgType;
		}

		/// <summary>
		/// 日付フィルターを行う
		/// </summary>
		private void nextDateFilter()
		{
			// Cycles 1, 2, 3, 0, 1, wrapping to FILTER_NONE.
			if(filterDateType < FILTER_DATE_MAX){
				filterDateType ++;
			}else{
				filterDateType = FILTER_NONE;
			}

			this.onActionDate (filterDateType);
		}

		public int getDateFilter()
		{
			return filterDateType;
		}

		/// <summary>
		/// comment on event
		/// </summary>
		private void initComment()
		{
			// Lifts the third ancestor by a third of this view's height while editing; the cast
			// throws if that ancestor is not an AbsoluteLayout.
			photoView_editor_comment.Focused += (sender, e) => {
				((AbsoluteLayout)this.Parent.Parent.Parent).TranslateTo(0,-(this.Bounds.Height/3),500,Easing.Linear);
			};

			photoView_editor_comment.Unfocused += (sender, e) => {
				((AbsoluteLayout)this.Parent.Parent.Parent).TranslateTo(0,0,250,Easing.Linear);
			};
		}

		public void setEditorText(string comment)
		{
			// The restore snapshot editorText is not updated here.
			shareComment = comment;
			photoView_editor_comment.Text = comment; 
		}

		private void onTextCompted(object sender , EventArgs e)
		{
			string text = ((exEntryView)sender).Text;

			shareComment = text;
		}

		private void onTextChanged(object sender , EventArgs e)
		{
			// A newline, written either as \n or ¥n, restores the last accepted text and drops
			// focus. Input of 20 or more characters is reverted, so typing a 20th character after
			// 19 puts back the 19-character text.
			string text = ((exEntryView)sender).editorText;

			if (text != null) {
				if (text.Contains ("\n") || text.Contains ("¥n")) {
					((exEntryView)sender).Text = editorText; 
					((exEntryView)sender).Unfocus ();
				} else {
					if(text.Length >= EDITEOR_LENGTH){
						((exEntryView)sender).editorText = editorText; 
						((exEntryView)sender).Text = editorText; 
					}else{
						editorText = text;
						if (text.Length > EDITEOR_LENGTH) {
							editorText = editorText.Substring (0, 19);
							((exEntryView)sender).Text = editorText; 
						}
					}
				}
			}
		}
		#endregion
	}
}
