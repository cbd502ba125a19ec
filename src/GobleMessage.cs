/// <summary>
/// Holds the client's fixed Chinese user-facing text as public static strings. The strings cover
/// registration and login errors, redeem-code errors, banquet, item, sortie and map prompts,
/// equipment type and range labels, and longer first-login guide lines. Some entries are
/// composite-format strings with rich-text color tags.
/// </summary>
public class GobleMessage
{
	/// <summary>
	/// The class has only static members, so an instance carries no data.
	/// </summary>
	public GobleMessage ()
	{
	}

	/// <summary>
	/// These fields are static but neither const nor readonly, so any code can reassign them at run
	/// time.
	/// </summary>
	public static string regis_gamename_tips = "姓名必须为2 ~6位中文或者4 ~12位字母。";
	/// <summary>
	/// These tips only state the length and character rules for registration input. Nothing in this
	/// class checks input against them.
	/// </summary>
	public static string regis_username_tips = "出入证号必须在6 ~12位之间，并且只能为数字或字母。";
	public static string regis_password_tips = "出入口令必须在6 ~12位之间，并且只能为数字或字母。";
	public static string regis_password_err = "出入口令两次输入不一致。";
	public static string regis_no = "由于游戏处于测试状态，因此暂停注册，开放时间请关注新浪微博：@示例开发组 或 大家的幻想乡吧";
	public static string regis = "你已经注册过账号了，把机会留给别人吧。";
	public static string regis_over = "账号已经发放完毕，下次再来吧。";
	public static string shop_code_2 = "兑换码不存在。";
	public static string shop_code_3 = "兑换码已使用。";
	public static string shop_code_4 = "系统错误，请稍后重试。";
	public static string regis_gamename_repeat = "姓名已存在。";
	public static string regis_username_repeat = "出入证号已存在。";
	public static string login_version = "版本号过低，请下载最新客户端。";
	public static string login_state = "出入证已作废，禁止进入博丽大结界。";
	public static string login_state2 = "禁止进入博丽大结界。";
	public static string login_error = "账号或密码不正确。";
	public static string login_u_error = "账号不存在，请注意大小写。";
	public static string login_p_error = "密码错误，请注意大小写。";
	public static string login_unlogin = "登录信息失效，请重新登录。";
	public static string home_sqx_null = "里面什么都没有，待会再来看看吧……";
	public static string banquet_select_card = "请选择一名角色来筹办宴会";
	public static string banquet_no_foodmoney = "当前的金钱和食物不足以筹备这样的宴会。";
	public static string banquet_qy_bugou = "【妖精契约】不足，无法快速筹备。";
	public static string need_level = "需要等级";
	/// <summary>
	/// get takes three arguments: {0} goes inside a green color tag, and {1} and {2} go inside
	/// brackets joined by x. string.Format throws FormatException if fewer than three arguments are
	/// passed.
	/// </summary>
	public static string get = "<color=green>{0}</color>获得[{1}x{2}]";
	/// <summary>
	/// loyalty_add takes two arguments and card_add takes one, with {0} colored green in both.
	/// </summary>
	public static string loyalty_add = "<color=green>{0}</color>好感度增加{1}";
	public static string card_add = "<color=green>{0}</color>成为了朋友";
	/// <summary>
	/// not_gift takes one argument, shown in green.
	/// </summary>
	public static string not_gift = "此物品只能赠送给<color=green>{0}</color>";
	public static string sure_sell = "是否要出售";
	public static string sure_gift = "是否要赠送";
	public static string juesebugou = "请至少选择添加一名出击角色";
	public static string jueseditujinzhi = "此关卡禁止使用";
	public static string jueseyanhuijinzhi = "正在筹备宴会，无法出击";
	public static string ziyuanbugou = "当前食物或信仰储备无法完成该关卡。";
	public static string qjziyuanbugou = "食物或信仰不足，无法前进。";
	public static string qjduiwubudui = "队伍异常，无法前进。";
	public static string map_bootyn = "战利品：";
	/// <summary>
	/// equip_type labels are numbered 1 to 3, and equip_type_2 holds the text for none.
	/// </summary>
	public static string equip_type_1 = "体术";
	public static string equip_type_2 = "无";
	public static string equip_type_3 = "弹幕";
	public static string equip_range_1 = "近";
	public static string equip_range_2 = "中";
	/// <summary>
	/// equip_range_3, equip_range_4 and equip_range_5 hold the same text.
	/// </summary>
	public static string equip_range_3 = "远";
	public static string equip_range_4 = "远";
	public static string equip_range_5 = "远";
	/// <summary>
	/// The loginfirst_ group holds the longer first-login guide texts, one per field.
	/// </summary>
	public static string loginfirst_cj = "外面很危险，没有什么委托就不要出去了吧。";
	public static string loginfirst_sqx = "这是赛钱箱，来参拜的人会把香火钱放在里面，偶尔还会收到供奉的食物哦，不过最近来参拜的人越来越少了，是什么原因呢。";
	public static string loginfirst_yh = "恩？你说宴会啊，不行啦，筹备宴会需要钱和食物啦，而且宴会尽是招来奇怪的家伙，有机会给你认识一下，如果在这之前你没有被吃掉的话。";
	public static string loginfirst_zb = "出击治退妖怪之前都在这里进行整备，虽然没有什么东西，但是有所准备总是好的。";
	public static string loginfirst_qy = "这里原本是给前来参拜的人会挂绘马的地方，后来慢慢挂满了村民治退妖怪的委托，最近还有一些妖怪在上面留下一些委托，那么就先看看有什么委托吧。";
	public static string loginfirst_zz = "制造东西很麻烦呢，有什么需要的直接去你的世界买吧，当然我不会给你发工资的。";
	public static string loginfirst_sy = "如果你想学习幻想乡的知识，需要到人间之里的私塾，只有那里有老师呢，不过来回的路上有点危险，还是不要去得好。";
	public static string loginfirst_over = "既然你那么无聊，就去看看有什么简单的委托吧。";
}
