#pragma warning disable 1591

namespace MUAdv {
	
	
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020003
			public static int icon = 2130837507;
			
			// aapt resource value: 0x7f020005
			public static int iconsmall = 2130837509;
			
			private Drawable() {
			}
		}
	}
}
#pragma warning restore 1591
