#pragma warning disable 1591

namespace FenviTra.Android
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource() {
		}
		
		public partial class Drawable {
			
			public const int BULLET = 2130837509;
			
			public const int BottomNavigationLogoutIcon = 2130837507;
			
			public const int BottomNavigationMyaccountIcon = 2130837508;
			
			public const int CALIBRATION = 2130837510;
			
			public const int DisabledRedButton = 2130837515;
			
			public const int RedButton = 2130837527;
			
			public const int SPELLS = 2130837530;
			
			public const int STEEL_PLATE = 2130837533;
			
			public const int TARGET_w = 2130837534;
			
			public const int VARMINT = 2130837535;
			
			public const int accept = 2130837504;
			
			public const int action_hide_password = 2130837505;
			
			public const int action_show_password = 2130837506;
			
			public const int bullet = 2130837509;
			
			public const int checkbox_blank = 2130837511;
			
			public const int checkbox_checked = 2130837512;
			
			public const int checkmark_box_off = 2130837513;
			
			public const int checkmark_on = 2130837514;
			
			public const int hide = 2130837516;
			
			public const int icon = 2130837517;
			
			public const int icon_checked = 2130837518;
			
			public const int icon_notification_new = 2130837519;
			
			public const int icon_password_hide = 2130837520;
			
			public const int icon_password_show = 2130837521;
			
			public const int icon_unchecked = 2130837522;
			
			public const int image_placeholder = 2130837523;
			
			public const int login = 2130837524;
			
			public const int logout_listen = 2130837525;
			
			public const int poster = 2130837526;
			
			public const int reloading = 2130837528;
			
			public const int remove = 2130837529;
			
			public const int star_off = 2130837531;
			
			public const int star_on = 2130837532;
			
			public const int visible = 2130837536;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			public const int Body = 2131034114;
			
			public const int BulletImage = 2131034156;
			
			public const int VersionLayout = 2131034426;
			
			public const int address1 = 2131034112;
			
			public const int address2 = 2131034113;
			
			public const int btnAdd = 2131034115;
			
			public const int btnBack = 2131034116;
			
			public const int btnCancel = 2131034117;
			
			public const int btnCancelLogin = 2131034118;
			
			public const int btnCancelSubscription = 2131034119;
			
			public const int btnChooseEdition = 2131034120;
			
			public const int btnClear = 2131034121;
			
			public const int btnClose = 2131034122;
			
			public const int btnCloseModal = 2131034123;
			
			public const int btnContinue = 2131034124;
			
			public const int btnDelete = 2131034125;
			
			public const int btnDismiss = 2131034126;
			
			public const int btnEcommerce = 2131034127;
			
			public const int btnEdit = 2131034128;
			
			public const int btnEditions = 2131034129;
			
			public const int btnErrata = 2131034130;
			
			public const int btnFavorites = 2131034131;
			
			public const int btnForgotPassword = 2131034132;
			
			public const int btnHome = 2131034133;
			
			public const int btnLink = 2131034134;
			
			public const int btnLog = 2131034135;
			
			public const int btnLogin = 2131034136;
			
			public const int btnLogout = 2131034137;
			
			public const int btnMenu = 2131034138;
			
			public const int btnMore = 2131034139;
			
			public const int btnMyFavorite = 2131034140;
			
			public const int btnNewShowHide = 2131034141;
			
			public const int btnNote = 2131034142;
			
			public const int btnNotes = 2131034143;
			
			public const int btnNotifications = 2131034144;
			
			public const int btnOk = 2131034145;
			
			public const int btnOldShowHide = 2131034146;
			
			public const int btnQrScan = 2131034147;
			
			public const int btnRangeLog = 2131034148;
			
			public const int btnRegister = 2131034149;
			
			public const int btnSave = 2131034150;
			
			public const int btnScanQr = 2131034151;
			
			public const int btnShowHide = 2131034152;
			
			public const int btnStart = 2131034153;
			
			public const int btnSubmit = 2131034154;
			
			public const int btnUpdatePassword = 2131034155;
			
			public const int ciIndicator = 2131034157;
			
			public const int citystatezip = 2131034158;
			
			public const int country = 2131034159;
			
			public const int dlDrawer = 2131034160;
			
			public const int flContainer = 2131034161;
			
			public const int flMenu = 2131034163;
			
			public const int flMenuContainer = 2131034164;
			
			public const int gvGrainBullets = 2131034166;
			
			public const int gvSections = 2131034167;
			
			public const int imgAccount = 2131034168;
			
			public const int imgAddressCheck = 2131034169;
			
			public const int imgCaliberDiagram = 2131034170;
			
			public const int imgCheck = 2131034171;
			
			public const int imgChecker = 2131034172;
			
			public const int imgCheckmark = 2131034173;
			
			public const int imgCityCheck = 2131034174;
			
			public const int imgCountryCheck = 2131034175;
			
			public const int imgDocument = 2131034176;
			
			public const int imgFirstNameCheck = 2131034177;
			
			public const int imgIsReceivingUpdates = 2131034178;
			
			public const int imgLastNameCheck = 2131034179;
			
			public const int imgNewBadge = 2131034180;
			
			public const int imgNewCheck = 2131034181;
			
			public const int imgNewCheckbox = 2131034182;
			
			public const int imgOwnedCheck = 2131034183;
			
			public const int imgOwnedCheckbox = 2131034184;
			
			public const int imgPhoneCheck = 2131034185;
			
			public const int imgPhoto = 2131034186;
			
			public const int imgStateCheck = 2131034187;
			
			public const int imgType = 2131034188;
			
			public const int imgZipCheck = 2131034189;
			
			public const int ivBullet = 2131034190;
			
			public const int ivHomeBackground = 2131034191;
			
			public const int ivIcon = 2131034192;
			
			public const int ivPurchased = 2131034193;
			
			public const int ivSA1 = 2131034194;
			
			public const int ivSA2 = 2131034195;
			
			public const int ivSA3 = 2131034196;
			
			public const int ivSA4 = 2131034197;
			
			public const int ivSA5 = 2131034198;
			
			public const int ivSA6 = 2131034199;
			
			public const int lblBarrel = 2131034200;
			
			public const int lblBarrel2 = 2131034201;
			
			public const int lblBulletDiameter = 2131034202;
			
			public const int lblBulletTitle = 2131034203;
			
			public const int lblCOL = 2131034212;
			
			public const int lblCaliber = 2131034204;
			
			public const int lblCaliberEdition = 2131034205;
			
			public const int lblCaliberName = 2131034206;
			
			public const int lblCaliberNote = 2131034207;
			
			public const int lblCartTotal = 2131034208;
			
			public const int lblCase = 2131034209;
			
			public const int lblCaseTrimLength = 2131034210;
			
			public const int lblCharacterCount = 2131034211;
			
			public const int lblClose = 2131034430;
			
			public const int lblCol1 = 2131034213;
			
			public const int lblCol2 = 2131034214;
			
			public const int lblCol3 = 2131034215;
			
			public const int lblCol4 = 2131034216;
			
			public const int lblCol5 = 2131034217;
			
			public const int lblCol6 = 2131034218;
			
			public const int lblCol7 = 2131034219;
			
			public const int lblCol8 = 2131034220;
			
			public const int lblCol9 = 2131034221;
			
			public const int lblCountry = 2131034222;
			
			public const int lblCreatedDate = 2131034223;
			
			public const int lblDataCol1 = 2131034224;
			
			public const int lblDataCol2 = 2131034225;
			
			public const int lblDataCol3 = 2131034226;
			
			public const int lblDataCol4 = 2131034227;
			
			public const int lblDataCol5 = 2131034228;
			
			public const int lblDataCol6 = 2131034229;
			
			public const int lblDataCol7 = 2131034230;
			
			public const int lblDataCol8 = 2131034231;
			
			public const int lblDataCol9 = 2131034232;
			
			public const int lblDate = 2131034233;
			
			public const int lblDescription = 2131034234;
			
			public const int lblDiameter = 2131034235;
			
			public const int lblDiscontinued = 2131034236;
			
			public const int lblEdition = 2131034237;
			
			public const int lblEditionName = 2131034238;
			
			public const int lblEditionPrice = 2131034239;
			
			public const int lblEmail = 2131034240;
			
			public const int lblFilteredCaliber = 2131034241;
			
			public const int lblFooterNote = 2131034242;
			
			public const int lblG1BC = 2131034243;
			
			public const int lblG7BC = 2131034244;
			
			public const int lblGetUsePoints = 2131034245;
			
			public const int lblGrainBullets = 2131034246;
			
			public const int lblGrainName = 2131034247;
			
			public const int lblGunName = 2131034248;
			
			public const int lblGunName2 = 2131034249;
			
			public const int lblGunType = 2131034250;
			
			public const int lblHomeHeader = 2131034251;
			
			public const int lblIncludedWith = 2131034252;
			
			public const int lblItem = 2131034253;
			
			public const int lblItemNumber = 2131034254;
			
			public const int lblMVRange = 2131034260;
			
			public const int lblMaxCOL = 2131034256;
			
			public const int lblMaxCaseLength = 2131034255;
			
			public const int lblMenuNoticeCount = 2131034257;
			
			public const int lblMessage = 2131034258;
			
			public const int lblMine = 2131034259;
			
			public const int lblMyNotesBadge = 2131034261;
			
			public const int lblMyPoints = 2131034262;
			
			public const int lblName = 2131034263;
			
			public const int lblNew = 2131034264;
			
			public const int lblNote = 2131034265;
			
			public const int lblPoints = 2131034266;
			
			public const int lblPrice = 2131034267;
			
			public const int lblPrimer = 2131034268;
			
			public const int lblPrimer2 = 2131034269;
			
			public const int lblPurchased = 2131034270;
			
			public const int lblRangeLogBadge = 2131034271;
			
			public const int lblReducedLoad = 2131034272;
			
			public const int lblReferNote = 2131034273;
			
			public const int lblSD = 2131034274;
			
			public const int lblSection = 2131034275;
			
			public const int lblSectionName = 2131034277;
			
			public const int lblSectionalDensity = 2131034276;
			
			public const int lblSelectTitle = 2131034279;
			
			public const int lblSelectedCount = 2131034278;
			
			public const int lblShowSelected = 2131034280;
			
			public const int lblSkuName = 2131034281;
			
			public const int lblState = 2131034282;
			
			public const int lblStoreLink = 2131034283;
			
			public const int lblSubscriptionDescription = 2131034284;
			
			public const int lblSubscriptionEndDate = 2131034285;
			
			public const int lblSubscriptionPrice = 2131034286;
			
			public const int lblTime = 2131034287;
			
			public const int lblTitle = 2131034288;
			
			public const int lblTrimNoteBody = 2131034289;
			
			public const int lblTrimNoteTitle = 2131034290;
			
			public const int lblUnlock = 2131034291;
			
			public const int lblUpdated = 2131034292;
			
			public const int lblUserEmail = 2131034293;
			
			public const int lblUserName = 2131034294;
			
			public const int lblVersionNumber = 2131034295;
			
			public const int llBack = 2131034296;
			
			public const int llCaseTrimNote = 2131034297;
			
			public const int llClose = 2131034298;
			
			public const int llCol1 = 2131034299;
			
			public const int llCol2 = 2131034300;
			
			public const int llCol3 = 2131034301;
			
			public const int llCol4 = 2131034302;
			
			public const int llCol5 = 2131034303;
			
			public const int llCol6 = 2131034304;
			
			public const int llCol7 = 2131034305;
			
			public const int llCol8 = 2131034306;
			
			public const int llCol9 = 2131034307;
			
			public const int llCorporateWebpage = 2131034308;
			
			public const int llDataCol1 = 2131034309;
			
			public const int llDataCol2 = 2131034310;
			
			public const int llDataCol3 = 2131034311;
			
			public const int llDataCol4 = 2131034312;
			
			public const int llDataCol5 = 2131034313;
			
			public const int llDataCol6 = 2131034314;
			
			public const int llDataCol7 = 2131034315;
			
			public const int llDataCol8 = 2131034316;
			
			public const int llDataCol9 = 2131034317;
			
			public const int llDateCreated = 2131034318;
			
			public const int llErrata = 2131034319;
			
			public const int llExtras = 2131034320;
			
			public const int llFilter = 2131034321;
			
			public const int llFooterNote = 2131034322;
			
			public const int llGrains = 2131034323;
			
			public const int llIncludedWith = 2131034324;
			
			public const int llLogout = 2131034325;
			
			public const int llMenu = 2131034326;
			
			public const int llMyAccount = 2131034327;
			
			public const int llMyNotes = 2131034328;
			
			public const int llNotifications = 2131034329;
			
			public const int llPurchaseCartridge = 2131034330;
			
			public const int llPurchaseEdition = 2131034331;
			
			public const int llRangeLog = 2131034332;
			
			public const int llReferToNote = 2131034333;
			
			public const int llSecondBarrel = 2131034334;
			
			public const int llSecondGun = 2131034335;
			
			public const int llSecondPrimer = 2131034336;
			
			public const int llSelectCaliber = 2131034337;
			
			public const int llSelectCountry = 2131034338;
			
			public const int llSelectState = 2131034339;
			
			public const int llShowNew = 2131034340;
			
			public const int llShowOwned = 2131034341;
			
			public const int llShowSelected = 2131034342;
			
			public const int llSubscribe = 2131034343;
			
			public const int llT1Col = 2131034344;
			
			public const int llVelocityTable = 2131034345;
			
			public const int llViewWeights = 2131034346;
			
			public const int llWhatsHot = 2131034347;
			
			public const int lvAllCalibers = 2131034348;
			
			public const int lvBullets = 2131034349;
			
			public const int lvEditions = 2131034350;
			
			public const int lvEntries = 2131034351;
			
			public const int lvErrata = 2131034352;
			
			public const int lvFavorites = 2131034353;
			
			public const int lvHistory = 2131034354;
			
			public const int lvLogs = 2131034357;
			
			public const int lvMenu = 2131034358;
			
			public const int lvMultiItems = 2131034359;
			
			public const int lvMyAddresses = 2131034360;
			
			public const int lvMyCartridges = 2131034361;
			
			public const int lvNotes = 2131034362;
			
			public const int lvNotifications = 2131034363;
			
			public const int lvPowders = 2131034364;
			
			public const int lvSections = 2131034365;
			
			public const int lvSelectList = 2131034366;
			
			public const int lvVelocity = 2131034367;
			
			public const int lvWeights = 2131034368;
			
			public const int lvl_bullet = 2131034355;
			
			public const int lvl_noteBack = 2131034356;
			
			public const int name = 2131034369;
			
			public const int pbFavorite = 2131034370;
			
			public const int pbLoading = 2131034371;
			
			public const int pbSpinner = 2131034372;
			
			public const int phonenumber = 2131034373;
			
			public const int rlCheckout = 2131034374;
			
			public const int rlEcommerce = 2131034375;
			
			public const int rlFiltered = 2131034376;
			
			public const int rlGetMorePoints = 2131034377;
			
			public const int rlLoginWarning = 2131034378;
			
			public const int rlMelvalioPoints = 2131034379;
			
			public const int rlModalBack = 2131034380;
			
			public const int rlMyAddresses = 2131034381;
			
			public const int rlMyCartridges = 2131034382;
			
			public const int rlMyProfile = 2131034383;
			
			public const int rlNotesBadge = 2131034384;
			
			public const int rlNotificationLight = 2131034385;
			
			public const int rlPurchaseHistory = 2131034387;
			
			public const int rlPurchased = 2131034386;
			
			public const int rlRangeBadge = 2131034388;
			
			public const int rlSelectWeight = 2131034390;
			
			public const int rlSelected = 2131034389;
			
			public const int rlSubscription = 2131034391;
			
			public const int rlUpdatePassword = 2131034392;
			
			public const int sizeModal = 2131034393;
			
			public const int srRefresh = 2131034394;
			
			public const int svReloadingData = 2131034395;
			
			public const int swAccept1 = 2131034396;
			
			public const int swAccept2 = 2131034397;
			
			public const int swReceiveUpdates = 2131034398;
			
			public const int swUpdates = 2131034399;
			
			public const int tbvEdition = 2131034400;
			
			public const int tbvName = 2131034401;
			
			public const int tvErrataItemCaliber = 2131034402;
			
			public const int tvErrataItemDate = 2131034403;
			
			public const int tvErrataItemReason = 2131034404;
			
			public const int tvHeaderText = 2131034405;
			
			public const int tvSectionName = 2131034406;
			
			public const int tvSectionSize = 2131034407;
			
			public const int txtAddress1 = 2131034408;
			
			public const int txtAddress2 = 2131034409;
			
			public const int txtCity = 2131034410;
			
			public const int txtConfirmPassword = 2131034411;
			
			public const int txtEmail = 2131034412;
			
			public const int txtEmailAddress = 2131034413;
			
			public const int txtFirstName = 2131034414;
			
			public const int txtLastName = 2131034415;
			
			public const int txtNewPassword = 2131034416;
			
			public const int txtNote = 2131034417;
			
			public const int txtNoteEntry = 2131034418;
			
			public const int txtOldPassword = 2131034419;
			
			public const int txtPassword = 2131034420;
			
			public const int txtPhoneNumber = 2131034421;
			
			public const int txtSearch = 2131034422;
			
			public const int txtTextEntry = 2131034423;
			
			public const int txtTitle = 2131034424;
			
			public const int txtZip = 2131034425;
			
			public const int video = 2131034427;
			
			public const int vpPager = 2131034428;
			
			public const int wvPdfViewer = 2131034429;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			public const int AddressListItem = 2130903056;
			
			public const int CellCatalogSectionView = 2130903063;
			
			public const int EditAddress = 2130903067;
			
			public const int EditProfileLayout = 2130903069;
			
			public const int EditionUnlockedModal = 2130903068;
			
			public const int Errata = 2130903070;
			
			public const int ErrataItem = 2130903071;
			
			public const int FavoritesLayout = 2130903072;
			
			public const int FavoritesListRow = 2130903073;
			
			public const int Login = 2130903090;
			
			public const int MainActivityLayout = 2130903092;
			
			public const int More = 2130903093;
			
			public const int MultiItemView = 2130903094;
			
			public const int MultiSelectActivityView = 2130903095;
			
			public const int MyAccountLayout = 2130903096;
			
			public const int MyAddressesLayout = 2130903097;
			
			public const int PdfViewerLayout = 2130903098;
			
			public const int QuickAddModal = 2130903100;
			
			public const int RegistrationView = 2130903101;
			
			public const int ReloadingOverview = 2130903102;
			
			public const int SubscriptionLayout = 2130903105;
			
			public const int UpdatePasswordLayout = 2130903106;
			
			public const int act_accept = 2130903040;
			
			public const int act_cover_page = 2130903041;
			
			public const int act_reloading_bullets = 2130903042;
			
			public const int activity_dropdown_select = 2130903043;
			
			public const int activity_editions = 2130903044;
			
			public const int activity_melvalio_points = 2130903045;
			
			public const int activity_my_cartridges = 2130903046;
			
			public const int activity_my_profile = 2130903047;
			
			public const int activity_notification_details = 2130903048;
			
			public const int activity_password = 2130903049;
			
			public const int activity_purchase = 2130903050;
			
			public const int activity_purchase_history = 2130903051;
			
			public const int activity_select_weight = 2130903052;
			
			public const int activity_video_item = 2130903053;
			
			public const int add_note_view = 2130903054;
			
			public const int add_range_log_view = 2130903055;
			
			public const int bullet_App_popup_modal = 2130903057;
			
			public const int bullet_list_item = 2130903058;
			
			public const int bullet_list_view = 2130903059;
			
			public const int bullet_note_popup_modal = 2130903060;
			
			public const int caliber_select = 2130903061;
			
			public const int caliber_select_item = 2130903062;
			
			public const int dialog_forgot_password = 2130903064;
			
			public const int dialog_grain_bullets = 2130903065;
			
			public const int dropdown_select_item = 2130903066;
			
			public const int fragment_home = 2130903074;
			
			public const int fragment_menu = 2130903075;
			
			public const int fragment_notes = 2130903076;
			
			public const int fragment_notifications = 2130903077;
			
			public const int fragment_range_log = 2130903078;
			
			public const int item_home_section = 2130903079;
			
			public const int item_not_logged_in = 2130903080;
			
			public const int item_notifications = 2130903081;
			
			public const int li_grain_bullet_record = 2130903082;
			
			public const int li_tablecol1_item = 2130903083;
			
			public const int li_tablecol_item = 2130903084;
			
			public const int li_tableheader_col = 2130903085;
			
			public const int list_item_notes = 2130903086;
			
			public const int list_item_range_log = 2130903087;
			
			public const int listitem_menu = 2130903088;
			
			public const int listitem_menusub = 2130903089;
			
			public const int main_list_item_divider = 2130903091;
			
			public const int pop_note_view = 2130903099;
			
			public const int section_select = 2130903103;
			
			public const int section_select_item = 2130903104;
			
			public const int view_cartridge = 2130903107;
			
			public const int view_edition_item = 2130903108;
			
			public const int view_grain = 2130903109;
			
			public const int view_purchase_history_item = 2130903110;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Style {
			
			public const int FenviTraTheme = 2131099648;
			
			public const int FenviTraTheme_Splash = 2131099649;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class Xml {
			
			public const int file_paths = 2131165184;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
