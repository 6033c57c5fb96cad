/*
 * Runs the main photo screen. It shows a stack of up to six swipeable photo cards built from JPEGs
 * in a temporary pictures folder. A pull-down gesture fetches new photos from a paired device over
 * classic Bluetooth, and a background loop uploads saved photos. A pull or tap calls
 * PhotoTransferReflesh, which connects; the Bluetooth callbacks then run BTGetPhotoTask, which
 * stores each image with PhotoTemporarySave and turns new files into cards through MakePhotoObject
 * and PhotoObjectAdd. Swiping the top card left saves it with its filter and label overlay,
 * swiping right deletes it, and share actions hand a cache copy to another app. Saved photos go
 * into a JSON list that PhotoUpdate drains to the cloud one entry at a time, and each card's index
 * is its position among layout_CenterPhoto's children, renumbered by objIndex.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using torvemex.page.main.view;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using torvemex.libs.view;
using torvemex.src.main.views.overlay.help;
using torvemex.src.main.views.overlay;

namespace torvemex.page.main
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class mainCenter : ContentView ,BluetoothDelegate
	{
		//
		//サーフェイス参照
		//
		overlayRefresh m_overlayRefresh;		
        /// <summary>
        /// PhotoTranfer replaces this with a fresh source for every transfer and
        /// PhotoTransferCancel cancels it; this first instance means a cancel before any transfer
        /// still has a source to cancel.
        /// </summary>
        CancellationTokenSource cancelSource = new CancellationTokenSource();
        //
        //定数
        //
        const double OBJECT_SIZE = 0.85;
        const double OBJECT_PADDING = 0.02;
        /// <summary>
        /// The most cards shown at once: PhotoObjectIsAdd stops adding at this many children, and
        /// PhotoObjectAdd makes this many creation passes.
        /// </summary>
        const int OBJECT_CONTENT = 6;
        snsFBLogin loginFBView;
        snsTWLogin loginTWView;
        //
        //変数
        //
        bool refresh;
		/// <summary>
		/// Device settings read from the documents folder; BluetoothInit reads them again before
		/// each connection.
		/// </summary>
		jsonBluetooth m_param = new jsonBluetooth();
		/// <summary>
		/// Connection parameters copied from m_param and passed to Bluetooth.ConnectClassic; its
		/// DeviceName decides whether a transfer may start at all.
		/// </summary>
		BtDeviceParam m_deviceParam = new BtDeviceParam();
		/// <summary>
		/// Every photo view known to the screen, including any beyond the six shown;
		/// PhotoObjectCreate takes the entry whose position equals the current child count.
		/// </summary>
		List<mainPhotoView> m_listPhotoObj = new List<mainPhotoView>();
		jsonUser m_jsonUser = new jsonUser();
		jsonSNS m_jsonTW = new jsonSNS();
		jsonSNS m_jsonFB = new jsonSNS();
		jsonApp m_jsonApp = new jsonApp();
		JsonFW m_jsonFW = new JsonFW();
		/// <summary>
		/// True while the upload loop in PhotoUpdate runs; it stops PhotoUpdate from starting a
		/// second loop and is mirrored by the cloud indicator.
		/// </summary>
		bool m_PhotoUpdateing;
        CancellationToken cancelToken;
        /// <summary>
        /// Photo count after which the transfer overlay closes while reception continues, and the
        /// list size up to which a card is added as each photo arrives.
        /// </summary>
        int BTFINISH = 3;
	    /// <summary>
	    /// Running total of bytes reported by OnReciveSuccessClassic.
	    /// </summary>
	    int bsize = 0;		
		/// <summary>
		/// Two overlay images loaded once by PhotoFilterInit: filter type 0 blends slot 0 and
		/// filter type 4 blends slot 1.
		/// </summary>
		byte[][] m_filterBuffer = new byte[2][];

		/// <summary>
		/// Each stored JSON falls back to a new object when buf2Json yields null, so later code can
		/// read its fields without null checks.
		/// </summary>
		public mainCenter ()
		{
            //
            //XAML+CS クラスを初期化
            //
            InitializeComponent();
            // InitializeComponent has to come first because initRefresh attaches gestures to
            // layout_CenterPhoto, which only exists once the XAML is loaded.
            initRefresh();
            
            m_overlayRefresh = new overlayRefresh();
            m_listPhotoObj = new List<mainPhotoView>();
            BackgroundColor = Color.FromRgb(84,84,84);
            
            // The overlay images must be loaded before any card is created, because
            // PhotoObjectCreate applies filter type 0, which reads slot 0.
            PhotoFilterInit();

			//torvemexデバイス情報
			m_param = (jsonBluetooth)Json.buf2Json<jsonBluetooth>(Storage.read(e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null);
			if(m_param == null)
				m_param = new jsonBluetooth();

			//アプリケーション動作情報
			m_jsonApp = (jsonApp)Json.buf2Json<jsonApp>(Storage.read(e_StoragePath.DOCUMENTS, jsonApp.NAME),null);
			if (m_jsonApp == null)
				m_jsonApp = new jsonApp();

			// Unlike the two reads above, this one passes a new JsonFW as the buf2Json fallback;
			// the null check still covers a null result.
			m_jsonFW = (JsonFW)Json.buf2Json<JsonFW>(Storage.read(e_StoragePath.DOCUMENTS, JsonFW.NAME), new JsonFW());
			if(m_jsonFW == null)
				m_jsonFW = new JsonFW();
			
			// m_deviceParam starts out matching what was stored; BluetoothInit repeats this copy
			// before every connection.
			m_deviceParam.DeviceAdress = m_param.Adress;
			m_deviceParam.DeviceName = m_param.Name;
			m_deviceParam.DevicePin = m_param.Pin;
		}

	    
        //
        // デバイス情報を取得した直後の
        // サイズアロケートメソッド
        //
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height); //必ず先にベースを呼び出す

            // Xamarin.Forms reports -1 for a dimension before layout is known, so only real sizes
            // are stored and used to build cards.
            if (width != -1 && height != -1)
            {
                App.ScreenWidth = width;
                App.ScreenHeight = height;

                // Runs off the main thread in this order: add a placeholder card when nothing is
                // loaded, turn files in the temp folder into views, put up to six of them on
                // screen, then update the battery icon. The UI changes inside these methods are
                // posted back to the main thread.
                Task.Run( async()=> {
                    MakePhotoBrank();
                    await MakePhotoObject();
                    PhotoObjectAdd(false);
                    await BatteryDraw();
                    return;
                });
            }
        }		

		/// <summary>
		/// Wires a card's gesture events. The drag handler gets a type code: 1 resets the icon
		/// scales, 2 updates rotation, tint and the hint icon while moving, and 3 or 4 decide the
		/// outcome once the card is released. per_x and per_y are the card centre's offset from the
		/// layout centre, divided by half the layout width or height.
		/// </summary>
		void setAction(mainPhotoView photo)
        {
            photo.onActionDrag += (int index, int type, double x, double y) =>
            {
                double left = layout_Center.Bounds.Width / 2;
                double top  = layout_Center.Bounds.Height / 2 ;
                // Example: a layout 400 wide gives left 200; a 300-wide card at x 100 has its
                // centre at 250, so per_x is (100 + 150 - 200) / 200 = 0.25. Values near ±1 mean
                // the centre has reached an edge.
                double per_x = (x + photo.Bounds.Width /2 - left) / left;
                double per_y = (y + photo.Bounds.Height /2 - top) / top;                        
                
                //拡大率を戻す
                if (type == 1)
                {
                    photo.clearBoxColor();
                    icon_share.Scale = 1.0;
                    icon_delete.Scale = 1.0;
                    icon_save.Scale = 1.0;
                }

                if (type == 2)
                {                
                    // The axis with the larger offset wins, so a diagonal drag counts as either
                    // vertical or horizontal, never both.
                    if(Math.Abs(per_y) > Math.Abs(per_x))
                    {
                        // Vertical drags get a fixed dark tint base and no rotation; per decides
                        // how much extra alpha onActionInterval adds on top.
                        photo.color = 0x66000000;
                        photo.rot = 00.0;
                        photo.per = Math.Abs(per_y);

                        if (per_y < 0)
                        {
                            // The Opacity check starts the fades only when the hint changes, not
                            // on every move event.
                            if(icon_share.Opacity == 0)
                            {   
                                icon_share.FadeTo(0.7,250,Easing.Linear);
                                icon_delete.FadeTo(0,250,Easing.Linear);
                                icon_save.FadeTo(0,250,Easing.Linear);
                            }
                        }
                        else if (per_y > 0)
                        {
                        }
                    }
                    else
                    {
                        // Rotation grows with the horizontal offset: per_x 0.5 gives 5, and a full
                        // half-width gives 10.
                        photo.rot = per_x*10.0;
                        photo.per = Math.Abs(per_x);

                        if (per_x < 0)
                        {
                            if(icon_save.Opacity == 0)
                            {
                                icon_share.FadeTo(0,250,Easing.Linear);
                                icon_delete.FadeTo(0,250,Easing.Linear);
                                icon_save.FadeTo(0.7,250,Easing.Linear);
                            }

                        }
                        else if (per_x > 0)
                        {
                            if(icon_delete.Opacity == 0)
                            {
                                icon_share.FadeTo(0,250,Easing.Linear);
                                icon_delete.FadeTo(0.7,250,Easing.Linear);
                                icon_save.FadeTo(0,250,Easing.Linear);
                            }
                        }
                    }
                }

                //所定の位置から動いた.
                if (type == 3 || type == 4)
                {
                    // The placeholder card has no file, so its only action is a strong downward
                    // pull, which starts a transfer; it always springs back afterwards.
                    if(photo.photoBrank)
                    {
                        if((Math.Abs(per_y) > Math.Abs(per_x)) && (per_y > 0.4))
                        {
                            PhotoTransferReflesh(true);
                        }
                        PhotoPositionReset(photo);
                        return;
                    }

                    
                    // Thresholds for a real card: vertical offsets inside ±0.6 and upward ones
                    // past -0.6 spring back, and downward ones past 0.4 start a transfer.
                    // Horizontal offsets inside ±0.6 spring back; past them the card flies right
                    // to be deleted or left to be saved.
                    if (Math.Abs(per_y) > Math.Abs(per_x))
                    {
                        
                        if(per_y < 0.6 && per_y > -0.6)
                        {
                            PhotoPositionReset(photo);
                        }
                        //ソーシャル
                        if (per_y < -0.6)
                        {
                            PhotoPositionReset(photo);
                        }
                        //戻る
                        else if (per_y > 0.4)
                        {
                             PhotoTransferReflesh(true);

                        }
                        else
                        {
                            PhotoPositionReset(photo);
                        }
                    }
                    else
                    {
                        if (per_x <= 0.6 && per_x >= -0.6)
                        {
                            PhotoPositionReset(photo);
                        }
                        //削除
                        else if (per_x > 0)
                        {
                            // Dragged right, the card is moved 500 units past the right edge and
                            // its file is deleted; the delete icon, shown on the left, pulses.
                            Rectangle rect = new Rectangle(Bounds.Width + 500, photo.Bounds.Y, photo.Bounds.Width, photo.Bounds.Height);

                            // The file is deleted only after the 300 ms slide ends; RemovePhoto
                            // then drops the view and refills the stack.
                            photo.LayoutTo(rect, 300, Easing.CubicIn)
                            .ContinueWith((arg) =>
                             {
                                RemovePhoto(photo,index);
                                icon_delete.ScaleTo(1.2,250,Easing.Linear).ContinueWith((arg1)=>{
                                    icon_delete.ScaleTo(1.0,250,Easing.Linear);
                                    icon_delete.FadeTo(0,250,Easing.Linear);
                                });
                            });                                                                                    
                        }
                        //保存
                        else if (per_x < 0)
                        {
                            // Dragged left, the card is moved off the left edge and the photo is
                            // saved with its overlays; the save icon, shown on the right, pulses.
                            Rectangle rect = new Rectangle(0-500, photo.Bounds.Y, photo.Bounds.Width, photo.Bounds.Height);

                            photo.LayoutTo(rect, 300, Easing.CubicIn)
                            .ContinueWith((arg)=> {
                                // The continuation does not run on the main thread, so the busy
                                // indicator is added and removed there, while PhotoSave's blending
                                // and writing run on the thread pool.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    layout_Center.Children.Add(UtilView.IndicatorLayout);
                                    await Task.Run(()=>{
                                        PhotoSave(photo,false);
                                    });
                                    await Task.Delay(250);
                                    layout_Center.Children.Remove(UtilView.IndicatorLayout);
                                });
                                icon_save.ScaleTo(1.2,250,Easing.Linear).ContinueWith((arg1)=>{
                                    icon_save.ScaleTo(1.0,250,Easing.Linear);
                                    icon_save.FadeTo(0,250,Easing.Linear);
                                });
                            });
                        }
                        else
                        {
                            PhotoPositionReset(photo);
                        }
                    }
                }
            };

            photo.onActionTap += () =>
            {
            };

            // Called repeatedly during a drag with the card's target translation. It applies the
            // rotation chosen by the drag handler and raises the tint alpha with per.
            photo.onActionInterval += (double x, double y) =>
            {
                uint per = (uint)(photo.per*100);

                // Alpha increment in the top byte: per 0.8 becomes 80, then 255*80/100 = 204, /4 =
                // 51, shifted to 0x33000000. Added to a vertical tint of 0x66000000, this gives
                // 0x99000000. Integer division runs left to right, so the multiply has to come
                // first or per/100 would be 0.
                uint dig_c = (255 * per/100/4)<<24;				

                //回転
                photo.setRotate(photo.rot);
                //下方向へのドラッグ中は写真を動かさない
                if (!(y > Height / 8 && photo.rot == 0))
                {
                    photo.TranslateTo(x, y, 100, Xamarin.Forms.Easing.Linear);
                    photo.setBoxColorRGBAUint( photo.color + dig_c);
                }  
            };
            // Each share route writes the composed image to the cache through PhotoSave with the
            // chosen service type; the indicator stays up until that thread-pool work returns.
            photo.onActionSNS += (e_SnsType type) =>
            {
                Device.BeginInvokeOnMainThread(async ()=>{
                    layout_Center.Children.Add(UtilView.IndicatorLayout);
                    await Task.Run(()=>{
                        PhotoSave(photo,false,type);
                    });
                    layout_Center.Children.Remove(UtilView.IndicatorLayout);
                });               
            };
            // Changing the filter recomputes the thumbnail and redraws it, both on the main
            // thread.
            photo.OnActionFilter += (int type) =>
            {
                Device.BeginInvokeOnMainThread(()=>{
                PhotoFilterCriate(photo,type);
                PhotoTumbnailDraw(photo);
                });
            };
            photo.onActionShare += () =>
            {
                Device.BeginInvokeOnMainThread( async()=>{
                    layout_Center.Children.Add(UtilView.IndicatorLayout);
                    await Task.Run(()=>{                    
                        PhotoSave(photo,false,e_SnsType.SHARE);
                    });
                    layout_Center.Children.Remove(UtilView.IndicatorLayout);
                });
                
            };
        }

		/// <summary>
		/// Composes the card as shown (photo, blended filter, then the rendered label overlay) and
		/// writes it. The work runs in the OnGetLayoutSource callback, which the GetSource call at
		/// the end triggers with the label layout's pixels. Earlier handlers are cleared first so a
		/// reused card saves only once. NONE saves to DCIM under the original name, records an
		/// upload entry and removes the card; any service type writes a cache file and hands it on,
		/// leaving the card in place.
		/// </summary>
		void PhotoSave(mainPhotoView photoBase,bool share,e_SnsType snstype = e_SnsType.NONE)
		{
             byte[] blendBuf ;
            //情報を記憶したままのデータをファイルに書き込む
            torvemex.libs.view.exAbsoluteLayout exBase = photoBase.FindByName<exAbsoluteLayout>("layout_photoBase");
            // The filter label sits in the second child of the card's base layout, so this lookup
            // depends on that child order.
            torvemex.libs.view.exAbsoluteLayout view_label = exBase.Children[1].FindByName<exAbsoluteLayout>("photoView_label_filter");
            
            view_label.ClearSourceEvent();
            view_label.OnGetLayoutSource += (byte[] buffer) => {
                blendBuf = ImageUtil.BlendImage(photoBase.PhotoData, photoBase.FilterData, photoBase.FilterBlendType, photoBase.FilterBlendAlpha, 1);
                blendBuf = ImageUtil.BlendImage(blendBuf, buffer, ImageUtil.BLEND_OVERLAY, 1, 1);

                // Keeps only the last path segment, so a temp file ".../temp/x.jpg" is saved as
                // "x.jpg".
                string[] dir_split = photoBase.photoPath.Split('/');
                string   savename = dir_split[dir_split.Length - 1];

                string path = "";

                // The IG type gets its own cache name with a different extension; every other
                // service type uses the single name share.jpg.
                if (snstype.Equals(e_SnsType.IG))
                {
                    path = Storage.getStoragePath(e_StoragePath.CACHE) + "share.igo";
                }
                else if (!snstype.Equals(e_SnsType.NONE))
                {
                    path = Storage.getStoragePath(e_StoragePath.CACHE) + "share.jpg";
                }
                else
                {
                    path = Storage.getStoragePath(e_StoragePath.DCIM) + savename;
                }
                
                // The capture time from the temp file's EXIF is carried over to the new file, both
                // as EXIF and as the file's own timestamp.
                string org  = ExifEdit.ReadExifTimeStamp(photoBase.photoPath,"yyyy:MM:dd HH:mm:ss"); 

                if (Storage.write(blendBuf,path,org,"yyyy:MM:dd HH:mm:ss",false))
                {

                    Storage.FileWriteTimeStamp(path , org , "yyyy:MM:dd HH:mm:ss");
                    
                    ExifEdit.WriteTimeStamp(path, org ,"yyyy:MM:dd HH:mm:ss");
                    ExifEdit.WriteTimeStamp(path, org ,"yyyy:MM:dd HH:mm:ss");
                    // GPS is copied only when the source has a location, using the same "lat" and
                    // "lug" keys that PhotoTemporarySave writes.
                    Dictionary<string,string> gps = ExifEdit.ReadLocation(photoBase.photoPath);
                    if(gps != null)
                    {
                        ExifEdit.WriteLocation(path, double.Parse(gps["lat"]) , double.Parse(gps["lug"]));
                        
                    }

                    // Upload entry; filePath points at the copy just written, which
                    // PhotoUpdateTorvemexCloud reads later.
                    JsonPhotoCloudUpList.Option option = new JsonPhotoCloudUpList.Option();
                    option.fb = photoBase.on_off_fb;
                    option.tw = photoBase.on_off_tw;
                    option.fv = photoBase.on_off_fv;
                    option.comment = photoBase.shareComment;
                    option.fileName = savename;
                    option.filePath = path;
                    
                    if (snstype == e_SnsType.SHARE)
                    {
                        Util.ShareImage(photoBase.shareComment,path);
                    }
                    else if (snstype == e_SnsType.LINE)
                    {
                        // The app launch and any alert run on the main thread; a false result from
                        // the URL scheme call shows that the target app is missing.
                        Device.BeginInvokeOnMainThread(()=>{
                            if (!Util.UrlSchemeLine(photoBase.shareComment, path))
                            {
                                Application.Current.MainPage.DisplayAlert("Share", "LINE is not installed", "OK");
                            }
                        });
                    }
                    else if (snstype == e_SnsType.FB)
                    {
                        Device.BeginInvokeOnMainThread(()=>{
                            if (!Util.UrlSchemeFB(photoBase.shareComment, path))
                            {
                                Application.Current.MainPage.DisplayAlert("Share", "Facebook is not installed", "OK");
                            }
                        }); 
                    }
                    else if (snstype == e_SnsType.TW)
                    {
                        Device.BeginInvokeOnMainThread(()=>{
                            
                            if (!Util.UrlSchemeTW(photoBase.shareComment, path))
                            {
                                Application.Current.MainPage.DisplayAlert("Share", "Twitter is not installed", "OK");
                            }
                        }); 
                    }
                    else if (snstype == e_SnsType.IG)
                    {
                        Device.BeginInvokeOnMainThread(()=>{
                            if (!Util.UrlSchemeIG(photoBase.shareComment, path))
                            {
                                Application.Current.MainPage.DisplayAlert("Share", "Instagram is not installed", "OK");
                            }
                        });
                    }else
                    {
                        // Every call to PhotoSave in this class passes share as false, so saved
                        // entries go to the private list, which PhotoUpdate uploads only on
                        // network type 1.
                        if (!share)
                        {
                            PhotoListSave(false , option);
                            
                        }else
                        {
                            PhotoListSave(true , option);
                        }
                    // Only the plain save removes the card and its temp file; shared cards stay in
                    // the stack.
                    RemovePhoto(photoBase,photoBase.index);
                    }                    
                }
            };
            
            view_label.GetSource();            
		}
        void Photo(byte buf)
        {
        }
        
        /// <summary>
        /// Stores one received image in the temp pictures folder, where MakePhotoObject picks it
        /// up. The image is trimmed, then tagged with the geocoder's location and region comment
        /// when known, and with the device's capture time when one is given.
        /// </summary>
        void PhotoTemporarySave(byte[] file , string date , string name = "temp")
        {

            byte[] trimming = ImageUtil.Triming(file);

            // The file name joins a unique time-based name, the stripped device file name and a
            // trailing "_"; MakePhotoObject later splits the path on "_" and shows the second
            // segment as the date.
            var path = Storage.getStoragePath(e_StoragePath.PICTRUES) + "temp/" + Storage.getUniqueName("dd.MMM yyyy aahh:mm.ss")+FileNamePart(name)+"_"+".jpg";
            

            if (Storage.write(trimming,path,null, "yyyy:MM:dd HH:mm:ss",false))
            {                

                // A non-empty location dictionary must hold both "lat" and "lug", and the address
                // dictionary must hold both keys used below, or the indexer throws.
                Dictionary<string,double> gps  = Geocoder.GeoLocations;
                Dictionary<string,string> geoAddress = Geocoder.GeoAdress;
                if (gps != null && gps.LongCount() > 0)
                    ExifEdit.WriteLocation(path,gps["lat"],gps["lug"]);
                if (geoAddress != null)
                    ExifEdit.WriteComment(path,geoAddress["administrative_area_level_1"] + " " + geoAddress["country"]);
                if (date != null)
                {
                    // The EXIF time is rewritten only when it differs from the device date, while
                    // the file time is always set.
                    if(!ExifEdit.ReadExifTimeStamp(path,"yyyy:MM:dd HH:mm:ss").Equals(date))
                        ExifEdit.WriteTimeStamp(path,date,"yyyy:MM:dd HH:mm:ss");
                    Storage.FileWriteTimeStamp(path , date , "yyyy:MM:dd HH:mm:ss");
                }
                // With no geocoder data at all, an empty comment and a 0,0 location are written
                // explicitly.
                if (gps == null && geoAddress == null)
                {
                    ExifEdit.WriteComment(path,"");
                    ExifEdit.WriteLocation(path,0,0);
                }
            }
        }
        
        /// <summary>
        /// Returns the part after the last slash or backslash: "a/b" plus backslash plus "c.jpg"
        /// gives "c.jpg", a name without separators comes back unchanged, and null stays null.
        /// </summary>
        private static string FileNamePart(string name)
        {
            if (name == null)
                return null;
            int sep = name.LastIndexOfAny(new[] { '/', '\\' });
            return sep >= 0 ? name.Substring(sep + 1) : name;
        }

        /// <summary>
        /// Deletes by path, then PhotoObjectRemove drops the entry at the same position from both
        /// the list and the layout.
        /// </summary>
        void RemovePhoto(string file,int index)
		{
			Storage.delete(file);
            PhotoObjectRemove(index, 0.3);
            
		}
        /// <summary>
        /// The list entry is removed by reference, but the view is removed by layout position, so
        /// index must be the card's current child index from objIndex. The removal is posted to the
        /// main thread, and PhotoObjectAdd, also posted, refills the stack after it.
        /// </summary>
        void RemovePhoto(mainPhotoView photo,int index)
		{
			Storage.delete(photo.photoPath);
            m_listPhotoObj.Remove(photo);
            objIndex();
			Device.BeginInvokeOnMainThread( ()=>{
				layout_CenterPhoto.Children.RemoveAt(index);
			});
            PhotoObjectAdd(false);//ビューの生成
		}
        /// <summary>
        /// Creates a new overlay each time, stretched over layout_MainPage in the parent with
        /// proportional bounds 0,0,1,1, and fades it in over 500 ms. The parent must contain that
        /// layout. The overlay's cancel event ends the transfer through PhotoTransferCancel.
        /// </summary>
        void AddOverlayRefresh()
		{
            m_overlayRefresh = new overlayRefresh();
            AbsoluteLayout.SetLayoutFlags(m_overlayRefresh, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(m_overlayRefresh, new Rectangle(0,0,1,1));
            m_overlayRefresh.Opacity = 0;
            Parent.FindByName<AbsoluteLayout>("layout_MainPage").Children.Add(m_overlayRefresh);
            m_overlayRefresh.FadeTo(1,500,Easing.CubicIn);
            m_overlayRefresh.OnCancel += () =>
            {
                PhotoTransferCancel(true);
            };
		}	
        /// <summary>
        /// Removes whichever overlay m_overlayRefresh holds once its 500 ms fade ends; the removal
        /// is posted to the main thread because the continuation does not run there.
        /// </summary>
        void RemoveOverlayRefresh()
		{
            m_overlayRefresh.FadeTo(0,500,Easing.Linear)
            .ContinueWith((arg)=>{
                Device.BeginInvokeOnMainThread(()=>{
                Parent.FindByName<AbsoluteLayout>("layout_MainPage").Children.Remove(m_overlayRefresh);
                });
            });
		}	

		/// <summary>
		/// The status is fetched on the thread pool, and a null result shows the lost icon.
		/// Thresholds: below 10 is out, below 20 is yellow, up to and including 50 is half, and
		/// anything higher is full, so 50 shows half and 51 shows full.
		/// </summary>
		async Task BatteryDraw()
		{
            
            var state = await Task.Run(() => TorvemexCloud.HasTorvemexStatus());                           
            if (state == null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    img_Battery.Source = ImageSource.FromFile("battery_icon_lost");
                });
            }
            else if (state != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (state["Battery"] < 10)
                    {
                        img_Battery.Source = ImageSource.FromFile("battery_icon_out");
                    }
                    else if (state["Battery"] < 20)
                    {
                        img_Battery.Source = ImageSource.FromFile("battery_icon_yellow");
                    }
                    else if (state["Battery"] <= 50)
                    {
                        img_Battery.Source = ImageSource.FromFile("battery_icon_half");
                    }
                    else
                    {
                        img_Battery.Source = ImageSource.FromFile("battery_icon_full");
                    }

                });
		}
		
        /// <summary>
        /// Pull-to-refresh on the photo area: while panning, animeRefresh arms the refresh flag.
        /// When the pan completes or is cancelled, or the area is tapped,
        /// PhotoTransferReflesh(false) starts a transfer only if the flag was armed.
        /// </summary>
        void initRefresh()
        {
            PanGestureRecognizer panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += (s, e) =>
            {
                switch (e.StatusType)
                {
                    case GestureStatus.Running:
                        animeRefresh(e.TotalY);
                        break;
                    case GestureStatus.Canceled:
                    case GestureStatus.Completed:
                        PhotoTransferReflesh(false);
                        break;
                    case GestureStatus.Started:
                        break;
                }
            };
            layout_CenterPhoto.GestureRecognizers.Add(panGesture);

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s,e) => {
                PhotoTransferReflesh(false);
            };
            layout_CenterPhoto.GestureRecognizers.Add(tapGesture);
            
        }

        /// <summary>
        /// Arms refresh once the pull passes a sixteenth of the area's height and slides the
        /// content down by an eighth; a zero or upward offset disarms it and slides the content
        /// back. With a 640-high area, a 41-unit pull arms it and moves the content down 80.
        /// </summary>
        void animeRefresh(double y)
        {
            if (y > 0)
            {
                if (y > layout_CenterPhoto.Bounds.Height / 16 && !refresh)
                {
                    layout_Center.TranslateTo(0, layout_CenterPhoto.Bounds.Height / 8 ,100, Easing.Linear);
                    refresh = true;
                }
                
            }else
            {
                if(refresh)
                {
                    layout_Center.TranslateTo(0, 0 ,100, Easing.Linear);
                    refresh = false;
                }
            }
        } 
        /// <summary>
        /// The non-short-circuit | evaluates both flags; an armed pull or a forced call, such as a
        /// card pulled down, lets the transfer proceed.
        /// </summary>
        void PhotoTransferReflesh(bool flg)
        {
            if(refresh | flg)
            {
                //Bluetooth初期化...
                BluetoothInit();

                //デバイス名にTorvemexが含まれていなければ処理をぬける
                if (!m_deviceParam.DeviceName.Contains("Torvemex"))
                {
                    // Without a stored device name containing the expected word, the user is asked
                    // to pair in settings, and BtGetPhotoEnd(3) closes and disconnects the same
                    // way a cancel does.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Application.Current.MainPage.DisplayAlert("Pairing", "SETTINGでペアリングをしてください。", "OK");
                    });

                    BtGetPhotoEnd(3);

                    return;
                }
                
                //AddOverlayRefresh
                AddOverlayRefresh();

                // The overlay is added on the calling thread; the battery refresh and the
                // connection run on the thread pool. BtConnect only starts the connection, and the
                // result comes back through OnConnectedClassic or OnConnectFailureClassic.
                Task.Run(async () =>
                {
                    await BatteryDraw();

                    refresh = false;

                    // Stops any slide that animeRefresh started on the content.
                    layout_Center.CancelAnimations();

                    //torvemexに接続して、写真を取得する
                    BtConnect();
                });
            }
        }
		
		/// <summary>
		/// Creates views for files in the temp folder, starting one position before the list's
		/// current count. The i &gt;= 0 check skips the -1 start that an empty list produces.
		/// </summary>
		async Task MakePhotoObject()
		{
			int index = m_listPhotoObj.Count - 1;
			string []tempfiles = Storage.fileList(Storage.getStoragePath(e_StoragePath.PICTRUES)+ "temp/");
			
            //追加分だけ作る
			if(tempfiles.Length > index)
			{
				for(int i = index ;  i < tempfiles.Length ; i ++)
				{
                    if(i >= 0)
                    {
                        // The second "_"-separated segment of the path becomes the card's date
                        // text, which PhotoFilterCriate later splits on spaces.
                        string []photo_split = tempfiles[i].Split('_');
                                                                    
                        using(var mp = new mainPhotoView())
                        {
                            mp.photoPath = tempfiles[i];
                            mp.setTextDate(photo_split[1]);
                            mp.setTextAddress(ExifEdit.ReadComment(mp.photoPath));                            
                            
                            m_listPhotoObj.Add(mp);
                        }
                    }
				}
			}
            await Task.Delay(10);
		}

        /// <summary>
        /// The placeholder has no real file and has photoBrank set, which PhotoFilterCriate and
        /// setAction use to skip filtering and allow only the pull-down.
        /// </summary>
        void MakePhotoBrank()
        {
            //もしもカウントが０だったらブランクのビューを一個足す
            if(m_listPhotoObj.Count == 0)
            {
                mainPhotoView brank = new mainPhotoView();
                brank.photoPath = "path";
                brank.setTextDate("torvemex");
                brank.photoBrank = true;               
                brank.initBrank();
                m_listPhotoObj.Add(brank);
            }
        }
        
        /// <summary>
        /// Posts all its work to the main thread. When the photo area has at most one child, or
        /// invoke forces it, it runs OBJECT_CONTENT creation passes one after another on the thread
        /// pool, each adding at most one card, and then animates every card into place. Otherwise
        /// it only resets positions and gestures without animation. Only the non-forced path shows
        /// the busy indicator, which is hidden after a one-second pause.
        /// </summary>
        void PhotoObjectAdd(bool invoke)
        {
            Device.BeginInvokeOnMainThread( async() =>
            {
                if(layout_CenterPhoto.Children.Count <= 1 || invoke)
                {
                    if(!invoke)
                        layout_Center.Children.Add(UtilView.IndicatorLayout);
                    objIndex();
                    for(int i = 0;i < OBJECT_CONTENT; i++)
                    {
						if(i < OBJECT_CONTENT)
						{
							// Each pass is awaited before the loop moves on, so the lambda reads i
							// while it still holds this pass's value.
							await Task.Run(()=>PhotoObjectCreate(i));
						}
                    }                    
				    PhotoActionSet(true);//アニメーション付きでオブジェクトとアクションを再設定する
                    if(!invoke){
                        await Task.Delay(1000);
                        layout_Center.Children.Remove(UtilView.IndicatorLayout);
                    }
                }else
                {
                    PhotoActionSet(false);//アニメーション無しでオブジェクトとアクションを再設定する
                }     
            });
			
        }

        /// <summary>
        /// Adds at most one view: the list entry at the position equal to the current child count,
        /// so cards enter in list order. It does nothing once every list entry is shown or six
        /// children exist. The photo is read, given filter type 0, its bounds for slot i and its
        /// gestures off the main thread, then inserted and faded in on the main thread.
        /// </summary>
        void PhotoObjectCreate(int i)
        {
            if(PhotoObjectIsAdd()){
                //ひとつだけ追加する
                int addId = 0;
                int childcont = layout_CenterPhoto.Children.Count;
                int cont = m_listPhotoObj.Count;
                if (childcont < cont)
                {
                    addId = childcont;
                }else
                {
                    return;
                }

                mainPhotoView photoView = m_listPhotoObj[addId];

                //Filter種別を設定
                photoView.setLabelFilter(new filter.filterNone());
                
                //データのロード
                photoView.PhotoData =Storage.read(photoView.photoPath);

                //既定のフィルタを適用
                PhotoFilterCriate(photoView, 0);

                Rectangle rect = objRectanglePorp(i);
                AbsoluteLayout.SetLayoutFlags(photoView, AbsoluteLayoutFlags.None);
                AbsoluteLayout.SetLayoutBounds(photoView, rect);
                
                setAction(photoView);//gestureの登録を行う

                //データを流し込む
                if (photoView.photoBrank)
                {
                    // The placeholder shows a bundled image instead of file data.
                    photoView.FindByName<Image>("photoView_img_photo").Source = ImageSource.FromFile("photo_basephoto");
                    photoView.setTextAddress("torvemex");
                }else
                {
                    photoView.setEditorText("#torvemex");

                    photoView.PhotoData =Storage.read(photoView.photoPath);
                    if (photoView.PhotoData != null)
                    {
                        string path    = photoView.photoPath;                        
                        photoView.setTextAddress(ExifEdit.ReadComment(path));
                        // The card's base layout is given the file path as its name.
                        photoView.FindByName<exAbsoluteLayout>("layout_photoBase").name = photoView.photoPath;
                    }
                }
	    
                
                Device.BeginInvokeOnMainThread(()=>{
                    // Inserting at position 1 keeps the first child at the bottom and puts the new
                    // card just above it, beneath every other card, because the layout draws later
                    // children on top.
                    if (m_listPhotoObj.Count > 1)
                    {
                        if (layout_CenterPhoto.Children.Count > 1)
                        {
                            layout_CenterPhoto.Children.Insert(1,photoView);
                        }
                        else
                        {
                            layout_CenterPhoto.Children.Add(photoView);
                        }
                    }else
                    {
                        layout_CenterPhoto.Children.Add(photoView);
                    }
                    PhotoTumbnailDraw(photoView);
                    // Scale and opacity start at 0, so the card grows over 500 ms and fades in
                    // over one second.
                    photoView.Scale = 0;
                    photoView.ScaleTo(1,500,Easing.Linear);
                    photoView.Opacity = 0;

                    photoView.FadeTo(1,1000,Easing.SpringIn);

                });

            }
        }
        
        /// <summary>
        /// True while fewer than OBJECT_CONTENT children are on screen.
        /// </summary>
        bool PhotoObjectIsAdd()
        {
            if(layout_CenterPhoto.Children.Count < OBJECT_CONTENT)
               return true;
            return false;
        }

        /// <summary>
        /// Both removals use the same index, so it must point to the same card in the list and in
        /// the layout. The removal is posted before PhotoObjectAdd posts its own work, so the
        /// refill runs after the child is gone.
        /// </summary>
        void PhotoObjectRemove(int index,double msec)
        {
            Device.BeginInvokeOnMainThread(()=>{

                m_listPhotoObj.RemoveAt(index);

                //VIEWを削除する
                layout_CenterPhoto.Children.RemoveAt(index);

                //インデックスを再設定
                objIndex();
            });
            PhotoObjectAdd(false);
        }
		//オブジェクトのサイズを再設定
        void PhotoActionSet(bool anime_flg)
        {
			// Every child must be a mainPhotoView, because the loop casts each one. Bounds are
			// also set directly after the animation starts, so later layout passes keep the final
			// position.
			objIndex();
            float milliseconds = 1000;
            foreach(mainPhotoView photo in layout_CenterPhoto.Children)
            {
                if(anime_flg)
                {
                        // obj_index counts down from the top card, and the duration is 1000 +
                        // obj_index*250 ms. With 4 cards, the top one (index 3) takes 1000 ms and
                        // the bottom one (index 0) takes 1750 ms.
                        int obj_index = layout_CenterPhoto.Children.Count - photo.index - 1;

                        float anime   = milliseconds + (obj_index * 250);

                        Rectangle rect = objRectanglePorp(obj_index); 
                        photo.LayoutTo(rect, (uint)anime, Easing.BounceOut)
                        .ContinueWith((args) => {
                            
                        });
                        AbsoluteLayout.SetLayoutFlags(photo, AbsoluteLayoutFlags.None);
                        AbsoluteLayout.SetLayoutBounds(photo, rect);
                }
                //オブジェクトアクションをリセット
                photo.ClearAction();

                //一番上のインデックスと一致した場合アクションイベントをセットする
                if((layout_CenterPhoto.Children.Count - 1) == photo.index)
                {
                    // Only the top card, the last child, gets gestures; every other card was
                    // cleared just above, so only one card reacts at a time.
                    photo.SetAction();
                }                
            }
        }	
		/// <summary>
		/// The overlay images are looked up by resource name, with the .jpg extension used only off
		/// Android.
		/// </summary>
		void PhotoFilterInit()
		{
			if(Device.OS == TargetPlatform.Android )
			{
				m_filterBuffer[0] = ImageUtil.GetResource("filter1");
				m_filterBuffer[1] = ImageUtil.GetResource("filter2");
			}
			else//iOS
			{
				m_filterBuffer[0] = ImageUtil.GetResource("filter1.jpg");
				m_filterBuffer[1] = ImageUtil.GetResource("filter2.jpg");
			}
		}

        /// <summary>
        /// Leaves the image unchanged when the card has no thumbnail, as with the placeholder,
        /// which PhotoFilterCriate never gives one.
        /// </summary>
        void PhotoTumbnailDraw(mainPhotoView photo)
        {
            exImageView view = photo.FindByName<exAbsoluteLayout>("layout_photoBase").FindByName<exImageView>("photoView_img_photo");
            if (photo.Thumbnail != null)
            {
                view.SetSource(photo.Thumbnail);
            }
        }    
		
		/// <summary>
		/// Sets the card's filter image, blend mode, alpha and label for a filter type, then stores
		/// their blend with the photo as the thumbnail; the placeholder and cards without photo
		/// data are left untouched. Type 0 multiplies overlay 0 at full alpha, 1 shows the photo
		/// alone, 2 transfer-blends the photo with itself at 0.5, 3 colour-dodges it with itself at
		/// 0.5, and 4 adds overlay 1 at 0.5. Any other type keeps the previous settings and only
		/// recomputes the thumbnail.
		/// </summary>
		void PhotoFilterCriate(mainPhotoView photo , int type)
		{
            //原画が生成されなかったならば処理を抜ける
            if (!photo.photoBrank)
            {
                if(photo.PhotoData == null)
                    return;
                //生成された原画を利用してフィルタ類を重ねていく
                //ブレンドは最後にまとめて処理する

                //情報を利用してBGAを描画
                string adress = photo.getTextAddress();
                // The date text must split into at least three space-separated parts, and the
                // third must have at least seven characters. The label date is the first two parts
                // plus the first seven characters of the third.
                string []date_split 	= photo.getTextDate().Split(' ');   //yyyy:MM:DD
                string []adress_split 	= adress.Split(' ');   //都道府県 郵便番号 国名

                string date = date_split[0] + " " + date_split[1] + " " + date_split[2].Substring(0,7);
                
                if (type == 1)
                {
                    photo.FilterData = photo.PhotoData;
                    photo.FilterBlendAlpha = 0.0;
                    photo.FilterBlendType = ImageUtil.BLEND_NONE;
                    photo.setLabelFilter(new filter.filterNone());
                }
                else if(type == 0)
				{
                    photo.FilterData = m_filterBuffer[0];
                    photo.FilterBlendAlpha = 1;
                    photo.FilterBlendType = ImageUtil.BLEND_MULTIPLY;
                    photo.setLabelFilter(new filter.filterDate00(date + " "+ adress));
                }
                else if(type == 4)
				{
                    photo.FilterData = m_filterBuffer[1];
                    photo.FilterBlendAlpha = 0.5;
                    photo.FilterBlendType = ImageUtil.BLEND_ADD;
                    photo.setLabelFilter(new filter.filterDate01(date + "\n" + adress));
                }
                else if(type == 3)
                {
                    photo.FilterData = photo.PhotoData;
                    photo.FilterBlendAlpha = 0.5;
                    photo.FilterBlendType = ImageUtil.BLEND_COLORDODGE;

                    // With no address the label has three lines. Otherwise the first address word
                    // is added as a fourth line, cut to its first 10 characters when longer than
                    // 11, so a 12-character word becomes 10 while an 11-character one stays whole.
                    if(adress.Equals(""))
                    {
                        photo.setLabelFilter(new filter.filterDate02(date_split[0] + "\n" + date_split[1] + "\n" + date_split[2].Substring(0,7)));
                    }else
                    {
                         string prefecture = adress_split[0].Length > 11 ? adress_split[0].Substring(0,10) : adress_split[0];
                        photo.setLabelFilter(new filter.filterDate02(date_split[0] + "\n" + date_split[1] + "\n" + date_split[2].Substring(0,7) + "\n" + prefecture));
                    }
                }
                else if(type == 2)
				{
                    photo.FilterData = photo.PhotoData;
                    photo.FilterBlendAlpha = 0.5;
                    photo.FilterBlendType = ImageUtil.BLEND_TRANSFER;
                    photo.setLabelFilter(new filter.filterDate03(date + "\n" + adress));

                }

                //最後にブレンドして
				photo.Thumbnail = ImageUtil.BlendImage(photo.PhotoData,photo.FilterData,photo.FilterBlendType,photo.FilterBlendAlpha,1);
            }

		}
        /// <summary>
        /// Springs the card back to its resting position over one second and hides all three action
        /// icons.
        /// </summary>
        void PhotoPositionReset(mainPhotoView photo)
        {
            photo.TranslateTo(0, 0, 1000, Xamarin.Forms.Easing.BounceOut);
            photo.clearRotate();

            icon_share.FadeTo(0, 250, Easing.Linear);
            icon_delete.FadeTo(0, 250, Easing.Linear);
            icon_save.FadeTo(0, 250, Easing.Linear);
        }
        
        /// <summary>
        /// Computes a card's bounds in absolute units. In portrait the card is OBJECT_SIZE, 85%, of
        /// the photo area's width, and its height is width*688/565, about 1.218 times the width.
        /// Cards fan out by objPadding, 1.2% of the size per stack index. The base point is shifted
        /// back by half the spread of the current stack, so the fan stays centred.
        /// </summary>
        Rectangle objRectanglePorp(int index)
        {   
            double origW = 688;            
            double origH = 565;
            
            double val = (origW) / (origH);

            double screen_w = layout_CenterPhoto.Bounds.Width;
            double width = OBJECT_SIZE;
            double height = OBJECT_SIZE;
            
            if (Bounds.Height > Bounds.Width)
            { 
                width = screen_w * OBJECT_SIZE;
                height = width * (val);
            }
			
            int childcont = layout_CenterPhoto.Children.Count - 1;
            // cont limits the spread to OBJECT_CONTENT steps; with one child it is 0, so no shift
            // applies.
            int cont = childcont < OBJECT_CONTENT ?  childcont : OBJECT_CONTENT;
            // Example: a photo area 400 wide, this view 400x700 and 4 children give width 340,
            // height about 414.02 and cont 3. The horizontal spread is 12.24, so x = 0.5*60 - 6.12
            // = 23.88 and card index 3 sits at 36.12; y = 0.4*285.98 - 7.45, about 106.94.
            double x = 0.5 * ( base.Width - width ) - objPadding(width, cont) / 2;
            double y = 0.4 * ( base.Height - height ) - objPadding(height, cont) / 2;
            
            Rectangle rect = new Rectangle(x + objPadding(width,index)
                                          ,y + objPadding(height,index)
                                          ,width 
                                          ,height);
            
            return rect;
        }
        
		double objPadding(double size,int index)
		{
			return 0.012 * index * size;
		}

		/// <summary>
		/// Numbers the children by position from 0, so the last child, drawn on top, gets the
		/// highest index. Every child must be a mainPhotoView.
		/// </summary>
		void objIndex()
		{
			int i = 0;
			for(int v = 0 ; v < layout_CenterPhoto.Children.Count ; v ++)
			{
				mainPhotoView image = (mainPhotoView)layout_CenterPhoto.Children[v];
				image.index = i;
				i ++;
			}
		}
        
		/// <summary>
		/// true selects the public list folder and false the private one, both under the cache
		/// folder.
		/// </summary>
		string GetListPath(bool type)
		{
			return Storage.getStoragePath(e_StoragePath.CACHE) + (type ? "public" : "private") + "/";
		}		
		/// <summary>
		/// Appends the entry to the chosen list, reading an empty list when none exists, and writes
		/// it back. It then starts the upload loop, which returns at once if one is already
		/// running.
		/// </summary>
		void PhotoListSave(bool type , JsonPhotoCloudUpList.Option json)
		{			
			string path = GetListPath(type);
			//素のリスト取得
			JsonPhotoCloudUpList outList = (JsonPhotoCloudUpList)Json.buf2Json<JsonPhotoCloudUpList>(Storage.read(path + JsonPhotoCloudUpList.NAME), new JsonPhotoCloudUpList());
			//パブリック
			outList.list.Add(json);
			//書き込み
			Storage.write(	Json.json2Buf(outList), 
							path + JsonPhotoCloudUpList.NAME);
			//クラウドへアップロード
			PhotoUpdate();
		}
		/// <summary>
		/// Removes only the first entry whose filePath matches. The stored list object is read
		/// again and given the shortened list, so its other fields are kept.
		/// </summary>
		void PhotoListRemove(bool type, JsonPhotoCloudUpList.Option json)
		{			
			string path = GetListPath(type);
			//素のリスト取得
			List<JsonPhotoCloudUpList.Option> rlist = PhotoListGet(type);
			for(int i = 0 ; i < rlist.Count ; i ++)
			{
				if(json.filePath.Equals(rlist[i].filePath))
				{
					rlist.RemoveAt(i);
					break;
				}
			}
			JsonPhotoCloudUpList outList = (JsonPhotoCloudUpList)Json.buf2Json<JsonPhotoCloudUpList>(Storage.read(path + JsonPhotoCloudUpList.NAME), new JsonPhotoCloudUpList());
			outList.list = rlist;
			//書き込み
			Storage.write(	Json.json2Buf(outList), 
							path + JsonPhotoCloudUpList.NAME);
		}
		/// <summary>
		/// Returns the stored entries, or the empty list of a new JsonPhotoCloudUpList when nothing
		/// can be read.
		/// </summary>
		List<JsonPhotoCloudUpList.Option> PhotoListGet(bool type)
		{
			return ((JsonPhotoCloudUpList)Json.buf2Json<JsonPhotoCloudUpList>(Storage.read(GetListPath(type) + JsonPhotoCloudUpList.NAME), new JsonPhotoCloudUpList())).list;
		}

        //
        //クラウドアップロード処理 
        //
        void PhotoUpdate()
        {
            // Background upload loop. Each pass re-reads both lists and uploads the first public
            // entry if there is one; otherwise it uploads the first private entry, but only when
            // Util.NetworkStateType returns 1. It stops when neither applies. Entries leave the
            // lists through the upload delegate or the missing-file path, and a public upload that
            // returns false just loops to re-read.
            if (m_PhotoUpdateing)
                return;//処理中だったら何もしない
            Task.Run(async () => {
                PhotoUpdateState(true);//クラウドアップロード処理開始
                while (true)
                {
                    // The flag is checked on every pass, so setting it to false ends the loop
                    // after the current upload.
                    if (!m_PhotoUpdateing)
                        break;
                    int nType = Util.NetworkStateType();

                    //パブリック
                    List<JsonPhotoCloudUpList.Option> pubList = PhotoListGet(true);
                    //プライベート
                    List<JsonPhotoCloudUpList.Option> priList = PhotoListGet(false);
					
                    //パブリック写真が残っている場合
                    if (pubList.Count() > 0)
                    {
                        if (!await PhotoUpdateTorvemexCloud(pubList[0], true))
                            continue;
                    }
                    else
                    {
                        //プライベート写真が残っている場合
                        if (priList.Count() > 0 && 1 == nType)
                        {
                            await PhotoUpdateTorvemexCloud(priList[0], false);
                        }
                        else
                        {
                            break;//無限ループを抜ける
                        }
                    }
                }
                PhotoUpdateState(false);//クラウドアップロード処理終了
            });
            

        }
        /// <summary>
        /// Keeps the flag and the cloud indicator in step; the indicator change is posted to the
        /// main thread.
        /// </summary>
        void PhotoUpdateState(bool flg)
        {
            m_PhotoUpdateing = flg;            
            Device.BeginInvokeOnMainThread(() =>
            {
                indicatorCloudUp.IsVisible = flg;//バルーン出力                
            });

        }
        //
        class CloudDelegate : TorvemexCloudDelegate
        {
            /// <summary>
            /// Adapts the cloud client's callbacks to two events: success passes the response on,
            /// while the already, failure and error callbacks all raise OnUpdateError. The generic
            /// and file callbacks do nothing. Both events are raised without a null check, so
            /// handlers must be attached before a response can arrive.
            /// </summary>
            public delegate void onSuccess(JsonResponceUser resultJson);
            public delegate void onError();
            public event onSuccess OnUpdateSuccsess;
            public event onError OnUpdateError;
            //
            public void OnSucess(JsonResponceUser json,string request)
            {
                OnUpdateSuccsess(json);
            }
            public void OnAlready(string request)
            {
                OnUpdateError();
            }
            //
            public void OnFailure(string request)
            {
                OnUpdateError();
            }
            public void OnError(string request)
            {
                OnUpdateError();
            }
            public void OnSucess<T>(T json) where T : class
            {
            }

            public void OnError<T>(T json) where T : class
            {
            }

            public void OnSucess<T>(string url, T json) where T : class
            {
            }

            public void OnSucessFile(string url, byte[] file)
            {
            }
        }
        //
        async Task<bool> PhotoUpdateTorvemexCloud(JsonPhotoCloudUpList.Option json, bool type)
        {
            // Uploads one list entry. A file that can no longer be read is dropped from its list
            // and false is returned, so the loop moves on.
            byte[] data = Storage.read(json.filePath);
            if(data == null)
            {
                PhotoListRemove(type , json);
                return false;
            }
            CloudDelegate handle = new CloudDelegate();
            // The handler is registered with the cloud client, and both events are hooked up
            // before the post is sent.
            TorvemexCloud.Delegate(handle);
            handle.OnUpdateSuccsess += (JsonResponceUser resultJson) =>
            {
                //アップロード成功時に一覧から削除
                PhotoListRemove(type , json);
                // For a public upload with a response, a comment with a link built from the
                // returned photo id is posted when the entry's flags ask for it.
                Task.Run (async () =>{
                
                    if (resultJson != null && type)
                    {
                        var lpath = "https://photos.example/photo.php?photoid=" + resultJson.result.photoid;
                        var lcomment = json.comment + " " + lpath + "   #Torvemex";
                        if(json.fb)
                        {
                            await loginFBView.PostFeidText(lcomment);
                        }
                        if(json.tw)
                        {
                            await loginFBView.PostFeidText(lcomment);

                        }
                    }
                });                
            };
            // A failed upload also drops its entry, so the photo is not tried again.
            handle.OnUpdateError += () => {
                //アップロード失敗時に一覧から削除（ファイルの未存在・規定以上のリサイズ）
                PhotoListRemove(type , json);
            };
            // user_id is sent empty when no user is stored, shared_status is "1" for the public
            // list and "0" for the private one, and the image goes as a JPEG part with a fixed
            // file name.
            jsonUser jsonUser = (jsonUser)Json.buf2Json<jsonUser>(Storage.read(e_StoragePath.DOCUMENTS, jsonUser.NAME), new jsonUser());
            MultipartFormDataContent form = new MultipartFormDataContent ();
            form.Add (new StringContent (jsonUser.UserId == null?"":jsonUser.UserId), "user_id");
            form.Add (new StringContent (type?"1":"0"), "shared_status");
            ByteArrayContent byteArray = new ByteArrayContent (data);
            byteArray.Headers.Add ("Content-Type", "image/jpeg");
            form.Add (byteArray, "image", "Torvemex.jpg");
            
            return await TorvemexCloud.TorvemexCloudPost<JsonResponceUser> (form , TorvemexCloud.REQUEST_CREATEPHOTO ,TorvemexCloud.REQUEST_CREATEPHOTO);
        }
        //
        // bluetooth関連処理
        //

        void BluetoothInit()
        {
            // Settings are read again on every call, so the connection uses the values currently
            // stored, and this object is registered to receive the Bluetooth callbacks below.
            m_param = (jsonBluetooth)Json.buf2Json<jsonBluetooth>(Storage.read(e_StoragePath.DOCUMENTS, jsonBluetooth.NAME), null);
            if (m_param == null)
                m_param = new jsonBluetooth();
            m_deviceParam.DeviceAdress = m_param.Adress;
            m_deviceParam.DeviceName = m_param.Name;
            m_deviceParam.DevicePin = m_param.Pin;
            Bluetooth.Delegate(this);
        }
        /// <summary>
        /// BLE is disconnected before the classic connection is requested; the outcome arrives
        /// later through OnConnectedClassic or OnConnectFailureClassic.
        /// </summary>
        void BtConnect()
        {
            //デバイス情報を再取得する
            BluetoothInit();

            //BLEから切断する
            Bluetooth.DisConnectBLE();

            //classicBTに接続する
            Bluetooth.ConnectClassic(m_deviceParam);
        }

        void BtDisConnect()
        {
            //プロトコールを切断する
            Bluetooth.DisConnectClassic();
        }
		
        //写真取得処理定義
        void PhotoTranfer()
        {
            // Each transfer gets a new cancellation source. The token is passed to Task.Run, and
            // BTGetPhotoTask itself takes no token.
            cancelSource = new CancellationTokenSource();
            cancelToken  = cancelSource.Token;
            Task.Run( async () => { await BTGetPhotoTask(); },cancelToken)
            .ContinueWith((arg) => {
            });
        }
        /// <summary>
        /// With viewRemove, the overlay shows "Cancel..." and BtGetPhotoEnd(3) closes it and
        /// disconnects; otherwise only the classic link is dropped. The current source is cancelled
        /// in both cases.
        /// </summary>
        public void PhotoTransferCancel(bool viewRemove = true)
        {
            if(viewRemove)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread( () => {
                    m_overlayRefresh.FindByName<Label>("label_reciveCnt").Text = "Cancel...";
                });
                BtGetPhotoEnd(3);                
            }
            else
            {
                BtDisConnect();
            }  
            cancelSource.Cancel();  
        }

        /// <summary>
        /// Receives photos until the device reports none left, a step fails or the expected count
        /// is reached. Each image is saved to the temp folder and turned into a view right away.
        /// After BTFINISH photos, BtGetPhotoEnd(100) closes the overlay but reception continues.
        /// With 5 photos, the label reads 3 / 5 and the link stays open until the fifth arrives and
        /// BtGetPhotoEnd(0) ends it.
        /// </summary>
        async Task BTGetPhotoTask()

        {     
            int photosCnt = 0;
            int photosLen = 0;
            {
                var fwProfile = await UtilBt.GetFW2Torvemex();
                if(await UtilBt.PhotoTransferReady())
                {
                    while (true)
                    {
                        Dictionary<string, string> transImgCommand = await UtilBt.PhotoTransferImageReady(fwProfile["version"]);
                        if (transImgCommand == null)
                        { 
                            //全ての写真を取得済み
                            BtGetPhotoEnd(2);

                            Device.BeginInvokeOnMainThread( ()=>{
								Application.Current.MainPage.DisplayAlert("TORVEMEX","All Loaded","OK");
							});
                            break;
                        }
                        // Only the first command sets the total, and later values are ignored. A
                        // total of 0 leads to the "All Loaded" branch below.
                        photosLen = photosLen > 0 ? photosLen : int.Parse(transImgCommand["fileLen"]);

						Dictionary<string, byte[]> fileheader = await UtilBt.PhotoTransferImageStart();
                        if (fileheader == null)
                        {
                            //写真情報が取得できませんでした
                            BtGetPhotoEnd(1);
                            Device.BeginInvokeOnMainThread( ()=>{
								Application.Current.MainPage.DisplayAlert("TORVEMEX","TORVEMEX Disconnected.","OK");
							});
                            break;
                        }
                        if (photosLen != 0)
                        {

                            photosCnt ++;
						
						    Device.BeginInvokeOnMainThread( ()=>{
							
							    labelBtLen.IsVisible = true;//写真の撮影枚数を表示
							    m_overlayRefresh.FindByName<Label>("label_reciveCnt").Text = photosCnt.ToString() + " / " + photosLen.ToString();
						        });
						
							
						    // The header's fileSize field holds ASCII digits, parsed into the
						    // number of bytes to receive.
						    byte[] photo = await UtilBt.PhotoTransferImage(fileheader["buf"],int.Parse(Encoding.GetEncoding("ASCII").GetString(fileheader["fileSize"], 0, fileheader["fileSize"].Length)));
                        
                            if(photo == null)
                            {
                                //写真を取得できませんでした
                                BtGetPhotoEnd(1);
                                Device.BeginInvokeOnMainThread( ()=>{
								    Application.Current.MainPage.DisplayAlert("TORVEMEX","TORVEMEX Disconnected.","OK");
							    });
                                break;
                            }
						    PhotoTemporarySave(photo , transImgCommand["date"] , transImgCommand["savename"]);
                            
						    await MakePhotoObject();

						    if(photosCnt >= BTFINISH)
						    {
						    	Device.BeginInvokeOnMainThread( ()=>{
									labelBtLen.Text = photosCnt.ToString() + " / " + photosLen.ToString();
						    	});
						    }
						    // invoke true makes PhotoObjectAdd create cards even though the layout
						    // already has children, and skips the busy indicator.
						    if(m_listPhotoObj.Count <= BTFINISH)
						    {
						    	PhotoObjectAdd(true);
						    }
						    if(photosCnt >= photosLen)
                            {
                                BtGetPhotoEnd(0);
                                break;
                            }
                            if(photosCnt == BTFINISH)
						    {
						    //３枚読み込みを行えたらオーバーレイを閉じる
						    	BtGetPhotoEnd(100);
						    }
                        }
                        else
                        {
                            //写真がありません
                            BtGetPhotoEnd(2);
                            Device.BeginInvokeOnMainThread( ()=>{
                                Application.Current.MainPage.DisplayAlert("TORVEMEX","All Loaded","OK");
                            });
                            break;
                        }
                    }
                    // However the loop ended, the link is dropped and the temp folder is scanned
                    // again, so the last photos get views.
                    BtDisConnect();
					
					await MakePhotoObject();
					PhotoObjectAdd(false);
                }
            }
        }
		
		/// <summary>
		/// Runs on about one call in ten, or every time check is true; the non-short-circuit |
		/// draws the random number either way. An alert appears when the device's version string
		/// differs from the cloud's version for the device's OS.
		/// </summary>
		async Task FwVersionCheck(bool check = false)
		{
            if (new Random().Next(10) == 0 | check)
            {
                var torvemexStatus = UtilBt.GetFWVersion();
                if(torvemexStatus != null)
                {
                    var resjson = await UtilBt.GetFW2Cloud(torvemexStatus["os"]);
                    if(resjson != null && torvemexStatus != null)
                    {
                        if(!torvemexStatus["version"].Equals(resjson["version"]))
                            Device.BeginInvokeOnMainThread(()=>{
                                Application.Current.MainPage.DisplayAlert("FW","There is FW update.","OK");
                            });
                    }
                }
            }
		}
        /// <summary>
        /// Codes used in this class: -1 connect failure, 0 all expected photos received, 1 link
        /// lost, 2 nothing left, 3 cancel or no pairing, and 100 first BTFINISH photos received.
        /// Every code slides the content back and removes the overlay; only 100 keeps the progress
        /// labels and the Bluetooth link.
        /// </summary>
        void BtGetPhotoEnd(int type)
        {
            layout_Center.TranslateTo(0, 0, 1000, Xamarin.Forms.Easing.BounceOut)
            .ContinueWith((arg)=>{
            Device.BeginInvokeOnMainThread(() =>
                {
					//全体ぼかし解除
					RemoveOverlayRefresh();
                    
                    if (type != 100)
                    {
                        labelBtLen.IsVisible = false;
                        labelBtBytes.IsVisible = false;
                    }

                });
            });
            
            if (type != 100)
            {
                //bluetooth切断タスク
                BtDisConnect();
            }
        }
		
		//bluetooth関連処理定義

		//ペアリング成功時に発火
        public void OnPairingBleSucsses(BtDeviceParam deviceBleParam) { }
		//ペアリング失敗時に発火
        public void OnPairingBleFailure() { }
		//プロトコール接続時に発火
        public void OnConnectedBle() { }
		//プロトコール接続失敗時に発火
        public void OnConnectFailureBle() { }
		//プロトコール切断時に発火
        public void OnDisConnectedBle() { }
		//プロトコール切断失敗時に発火
        public void OnDisConnectFailureBle() { }
		//プロトコール読み込み成功時に発火
        public void OnRecivedBle(byte[] buffer) { }
		//プロトコール読み込み失敗時に発火
        public void OnRecivedFailureBle() { }
		//プロトコールスキャン終了時に発火
        public void OnScanFinish() { }

		//classic接続時に発火
        public void OnConnectedClassic()
		{
			// Runs off the main thread. The device is checked first; on success, a forced version
			// check runs and then the transfer starts, otherwise the transfer is cancelled and the
			// overlay closed.
			Task.Run (async () => {
                //torvemexの情報が正しいか、疎通を行う
                if(await UtilBt.TorvemexDeteCorrection())
                {
                    //バージョンチェック
                    await FwVersionCheck(true);
                    //torvemex写真一覧を表示
                    PhotoTranfer();
                }
                else
                    PhotoTransferCancel();

            });
		}
        //
        //classic接続失敗時に発火
        //	
        public void OnConnectFailureClassic()
		{
			// Closes the overlay and disconnects, like every code other than 100.
			BtGetPhotoEnd(-1);
		}
		//classic切断時に発火
        public void OnDisConnectedClassic() {  }
		//classic切断失敗時に発火
        public void OnDisConnectFailureClassic() {  }
		//classic読み込み成功時に発火
        public void OnReciveSuccessClassic(byte[] buffer)
		{
			// Adds the length of each received chunk to the running total.
			bsize += buffer.Length;
		}
		//classic読み込み失敗時に発火
        public void OnRecivedFailureClassic() 
		{
			Application.Current.MainPage.DisplayAlert("BT受信","失敗","OK");
		}
		//classicスキャン終了時に発火
        public void OnScanBleFinish() { }
    }
}
