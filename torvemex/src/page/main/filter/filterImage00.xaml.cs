using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace torvemex.page.main.filter{
	public partial class filterImage00 : ContentView{

		bool test;

		public filterImage00 ()
		{
			InitializeComponent ();

			test = false;

			// SizeChanged can fire many times; the flag makes init run only on the first layout
			// pass.
			base.Content.SizeChanged += (arg1, arg2) => {
				if(test == false){
					init ();
					test = true;
				}
			};


		}

		void init(){
		}
	}
}
