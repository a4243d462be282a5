#pragma warning disable 1591

namespace Mobile.Extensions.Android
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public class Attribute {
			
			public static int font = 2130771975;
			
			public static int fontProviderAuthority = 2130771968;
			
			public static int fontProviderCerts = 2130771971;
			
			public static int fontProviderFetchStrategy = 2130771972;
			
			public static int fontProviderFetchTimeout = 2130771973;
			
			public static int fontProviderPackage = 2130771969;
			
			public static int fontProviderQuery = 2130771970;
			
			public static int fontStyle = 2130771974;
			
			public static int fontWeight = 2130771976;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Boolean {
			
			public static int abc_action_bar_embed_tabs = 2131099648;
			
			static Boolean() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Boolean() {
			}
		}
		
		public class Color {
			
			public static int notification_action_color_filter = 2131230720;
			
			public static int notification_icon_bg_color = 2131230721;
			
			public static int ripple_material_light = 2131230722;
			
			public static int secondary_text_default_material_light = 2131230723;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Dimension {
			
			public static int compat_button_inset_horizontal_material = 2131165188;
			
			public static int compat_button_inset_vertical_material = 2131165189;
			
			public static int compat_button_padding_horizontal_material = 2131165190;
			
			public static int compat_button_padding_vertical_material = 2131165191;
			
			public static int compat_control_corner_material = 2131165192;
			
			public static int notification_action_icon_size = 2131165193;
			
			public static int notification_action_text_size = 2131165194;
			
			public static int notification_big_circle_margin = 2131165195;
			
			public static int notification_content_margin_start = 2131165185;
			
			public static int notification_large_icon_height = 2131165196;
			
			public static int notification_large_icon_width = 2131165197;
			
			public static int notification_main_column_padding_top = 2131165186;
			
			public static int notification_media_narrow_margin = 2131165187;
			
			public static int notification_right_icon_size = 2131165198;
			
			public static int notification_right_side_padding_top = 2131165184;
			
			public static int notification_small_icon_background_padding = 2131165199;
			
			public static int notification_small_icon_size_as_large = 2131165200;
			
			public static int notification_subtext_size = 2131165201;
			
			public static int notification_top_pad = 2131165202;
			
			public static int notification_top_pad_large_text = 2131165203;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			public static int ButtonBackground = 2130837504;
			
			public static int notification_action_background = 2130837505;
			
			public static int notification_bg = 2130837506;
			
			public static int notification_bg_low = 2130837507;
			
			public static int notification_bg_low_normal = 2130837508;
			
			public static int notification_bg_low_pressed = 2130837509;
			
			public static int notification_bg_normal = 2130837510;
			
			public static int notification_bg_normal_pressed = 2130837511;
			
			public static int notification_icon_background = 2130837512;
			
			public static int notification_template_icon_bg = 2130837515;
			
			public static int notification_template_icon_low_bg = 2130837516;
			
			public static int notification_tile_bg = 2130837513;
			
			public static int notify_panel_notification_icon_bg = 2130837514;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			public static int action_container = 2131361803;
			
			public static int action_divider = 2131361815;
			
			public static int action_image = 2131361804;
			
			public static int action_text = 2131361805;
			
			public static int actions = 2131361816;
			
			public static int @async = 2131361798;
			
			public static int blocking = 2131361799;
			
			public static int chronometer = 2131361814;
			
			public static int forever = 2131361800;
			
			public static int icon = 2131361807;
			
			public static int icon_group = 2131361817;
			
			public static int info = 2131361810;
			
			public static int italic = 2131361801;
			
			public static int line1 = 2131361792;
			
			public static int line3 = 2131361793;
			
			public static int normal = 2131361802;
			
			public static int notification_background = 2131361812;
			
			public static int notification_main_column = 2131361808;
			
			public static int notification_main_column_container = 2131361806;
			
			public static int right_icon = 2131361811;
			
			public static int right_side = 2131361809;
			
			public static int tag_transition_group = 2131361794;
			
			public static int text = 2131361795;
			
			public static int text2 = 2131361796;
			
			public static int time = 2131361813;
			
			public static int title = 2131361797;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			public static int status_bar_notification_info_maxnum = 2131427328;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			public static int notification_action = 2130903040;
			
			public static int notification_action_tombstone = 2130903041;
			
			public static int notification_template_custom_big = 2130903042;
			
			public static int notification_template_icon_group = 2130903043;
			
			public static int notification_template_part_chronometer = 2130903044;
			
			public static int notification_template_part_time = 2130903045;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			public static int ApplicationName = 2131034114;
			
			public static int Hello = 2131034113;
			
			public static int status_bar_notification_info_overflow = 2131034112;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			public static int TextAppearance_Compat_Notification = 2131296256;
			
			public static int TextAppearance_Compat_Notification_Info = 2131296257;
			
			public static int TextAppearance_Compat_Notification_Line2 = 2131296262;
			
			public static int TextAppearance_Compat_Notification_Time = 2131296258;
			
			public static int TextAppearance_Compat_Notification_Title = 2131296259;
			
			public static int Widget_Compat_NotificationActionContainer = 2131296260;
			
			public static int Widget_Compat_NotificationActionText = 2131296261;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Xml {
			
			public static int xamarin_essentials_fileprovider_file_paths = 2130968576;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
		
		public class Styleable {
			
			public static int[] FontFamily = new int[] {
				2130771968,
				2130771969,
				2130771970,
				2130771971,
				2130771972,
				2130771973};
			
			public static int FontFamily_fontProviderAuthority = 0;
			
			public static int FontFamily_fontProviderCerts = 3;
			
			public static int FontFamily_fontProviderFetchStrategy = 4;
			
			public static int FontFamily_fontProviderFetchTimeout = 5;
			
			public static int FontFamily_fontProviderPackage = 1;
			
			public static int FontFamily_fontProviderQuery = 2;
			
			public static int[] FontFamilyFont = new int[] {
				16844082,
				16844083,
				16844095,
				2130771974,
				2130771975,
				2130771976};
			
			public static int FontFamilyFont_android_font = 0;
			
			public static int FontFamilyFont_android_fontStyle = 2;
			
			public static int FontFamilyFont_android_fontWeight = 1;
			
			public static int FontFamilyFont_font = 4;
			
			public static int FontFamilyFont_fontStyle = 3;
			
			public static int FontFamilyFont_fontWeight = 5;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
