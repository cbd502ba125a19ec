// Plain stand-in for the game's server, not the real server: the players it keeps in memory and its answers to
// the client's calls. Every reply is a JSON object with "code" and the fields that the calling
// *Command's updateData reads; numbers are JSON strings, as the client casts them to string and parses them.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
    public class Card
    {
        public string Id, Skin, Wq = "", Fj = "";
        public List<string> Skins;
        public int Level = 1, Exp, AddExp, Feat, Loyalty, State = 1;
        /// <summary>The card's own stats (Game.Stats); skin and equipment add to them.</summary>
        public Dictionary<string, int> S = new Dictionary<string, int>();
    }

    /// <summary>A map run started by map/mapdata: the battles that follow play its stages in order.</summary>
    public class Run
    {
        public string MapId;
        public int Diff, Group, Stage;
        /// <summary>Hit points carried from one stage to the next, by card id.</summary>
        public Dictionary<string, int> Hp = new Dictionary<string, int>();
    }

    public class Player
    {
        public string U, Key, Name, Session;
        public int State, Gold, Food, Faith, Exp, Level = 1;
        public long FengnaAt;
        public SortedDictionary<string, Card> Cards = new SortedDictionary<string, Card>(StringComparer.Ordinal);
        public SortedDictionary<string, int> Items = new SortedDictionary<string, int>(StringComparer.Ordinal);
        /// <summary>Items given to a card, key "cardid|equipmentid".</summary>
        public SortedDictionary<string, int> CardItems = new SortedDictionary<string, int>(StringComparer.Ordinal);
        public SortedDictionary<int, string> Groups = new SortedDictionary<int, string>();
        /// <summary>Accepted quests: id to complete.</summary>
        public Dictionary<string, bool> Quests = new Dictionary<string, bool>();
        /// <summary>Handed-in quests: id to the time (s).</summary>
        public Dictionary<string, long> QuestDone = new Dictionary<string, long>();
        public string BCard = "";
        public int BState = 1, BType;
        public long BEnd;
        /// <summary>Map id to {bootyn, en, nn, hn, ln}.</summary>
        public SortedDictionary<string, int[]> Maps = new SortedDictionary<string, int[]>(StringComparer.Ordinal);
        public Run Run;
        public HashSet<string> Codes = new HashSet<string>();
    }

    public partial class Game
    {
        public static readonly string[] Stats = { "atk_mel", "atk_rang", "hp", "def", "hitrate", "avoid", "lucky", "block", "crit", "speed", "intel" };
        private static readonly string[] Raised = { "atk_mel", "atk_rang", "hp", "def", "hitrate", "avoid", "crit", "lucky" };
        public readonly Tables T;
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> sessions = new Dictionary<string, Player>();
        /// <summary>Registrations waiting for registerByKey: key to {user, password, name}.</summary>
        private readonly Dictionary<string, string[]> pending = new Dictionary<string, string[]>();
        private readonly Dictionary<string, int> codeUses = new Dictionary<string, int>();
        private readonly Random rng = new Random();

        public Game(Tables t)
        {
            T = t;
            foreach (Row a in T.All("Accounts"))
            {
                players[a.S("u")] = NewPlayer(a.S("u"), Sha1Key(a.S("password")), a.S("name"), a.I("state"));
            }
        }

        /// <summary>The login key as the client makes it: lower-case hex SHA1 of "konakona" + password.</summary>
        public static string Sha1Key(string password)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("konakona" + password))).ToLowerInvariant();
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static string F(Dictionary<string, string> f, string key)
        {
            string v;
            return f.TryGetValue(key, out v) ? v : "";
        }

        private static int N(Dictionary<string, string> f, string key)
        {
            int n;
            return int.TryParse(F(f, key), out n) ? n : 0;
        }

        /// <summary>"a,b|c,d" or "a,b;c,d" as {a,b},{c,d}.</summary>
        private static List<string[]> Parts(string s)
        {
            return s.Split(new[] { '|', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(',')).ToList();
        }

        private static JsonObject R(string code, params (string, JsonNode)[] fields)
        {
            JsonObject o = new JsonObject { ["code"] = code };
            foreach ((string k, JsonNode v) in fields)
            {
                o[k] = v;
            }
            return o;
        }

        private static JsonObject Msg(string code, string message)
        {
            return R(code, ("message", message));
        }

        /// <summary>GET: DownLoadList.txt (one row a client table: name,url,md5,type#) or a table's bytes; null if unknown.</summary>
        public byte[] File(string name, string baseUrl)
        {
            lock (this)
            {
                if (name == "DownLoadList.txt")
                {
                    return Encoding.UTF8.GetBytes(string.Concat(Tables.ClientTables.Select(n => n + "," + baseUrl + n + "," + T.Md5(n) + ",data#\n")));
                }
                return T.Served(name);
            }
        }

        /// <summary>POST: the reply text for a call, "UNLOGIN" for an unknown session, null for an unknown path.</summary>
        public string Call(string path, Dictionary<string, string> f, string self)
        {
            lock (this)
            {
                JsonObject r;
                Player p;
                if (path.StartsWith("logi/"))
                {
                    r = path == "logi/loginmain" ? (LoginCheck(f, out p) ?? R("1", ("ip", self)))
                        : path == "logi/login" ? Login(f)
                        : path == "logi/register" ? Register(f)
                        : path == "logi/registerByKey" ? RegisterByKey(f) : null;
                    return r == null ? null : r.ToJsonString(Tables.Json);
                }
                if (!sessions.TryGetValue(F(f, "session"), out p))
                {
                    return "UNLOGIN";
                }
                switch (path)
                {
                    case "actor/playerdata": r = R("1", ("userresources", ResJson(p)), ("newsid", News().S("newsid"))); break;
                    case "actor/fengna": r = Fengna(p); break;
                    case "actor/newsdata": r = News().Count == 0 ? R("2") : R("1", ("news", Obj(News(), "newsid", "newsname", "newscontent", "actorname"))); break;
                    case "actor/changeSkin": r = ChangeSkin(p, f); break;
                    case "actor/changeEquipment": r = ChangeEquipment(p, f); break;
                    case "actor/changeUserCardData": r = ChangeCardData(p, f); break;
                    case "banquet/reday": r = BanquetReady(p, f); break;
                    case "banquet/fastreday": r = BanquetFast(p); break;
                    case "banquet/submit": r = BanquetSubmit(p); break;
                    case "battle/battledata": r = Battle(p, f); break;
                    case "equipment/develop": r = Develop(p, f); break;
                    case "equipment/gift": r = Gift(p, f); break;
                    case "equipment/sell": r = Sell(p, f); break;
                    case "map/mapdata": r = MapData(p, f); break;
                    case "quests/acceptQuests": r = AcceptQuest(p, f); break;
                    case "quests/cancelQuests": r = p.Quests.Remove(F(f, "questsid")) ? R("1") : R("2"); break;
                    case "quests/submitQuests": r = SubmitQuest(p, f); break;
                    case "quests/questsData": r = R("1", ("userquests", QuestsJson(p))); break;
                    case "shop/shopByKey": r = Redeem(p, f); break;
                    case "system/updateGD": r = F(f, "key") != T.Setting("adminkey") ? R("2") : T.Load(F(f, "type")) ? R("1") : R("3"); break;
                    default: return null;
                }
                return r.ToJsonString(Tables.Json);
            }
        }

        // ---- accounts ----

        private JsonObject LoginCheck(Dictionary<string, string> f, out Player p)
        {
            if (F(f, "v") != T.Setting("version"))
            {
                p = null;
                return R("100");
            }
            if (!players.TryGetValue(F(f, "u"), out p))
            {
                return R("200");
            }
            return p.Key != F(f, "key") ? R("202") : p.State == 1 ? R("201") : p.State == 2 ? R("211") : null;
        }

        private JsonObject Login(Dictionary<string, string> f)
        {
            Player p;
            JsonObject err = LoginCheck(f, out p);
            if (err != null)
            {
                return err;
            }
            if (p.Session != null)
            {
                sessions.Remove(p.Session);
            }
            p.Session = Guid.NewGuid().ToString("N");
            sessions[p.Session] = p;
            JsonArray groups = new JsonArray(p.Groups.Select(g => (JsonNode)new JsonObject { ["groupid"] = g.Key.ToString(), ["actorData"] = g.Value }).ToArray());
            JsonArray items = new JsonArray(p.Items.Where(i => i.Value > 0).Select(i => (JsonNode)ItemJson(i.Key, i.Value, 0)).ToArray());
            JsonArray cardItems = new JsonArray(p.CardItems.Select(i => (JsonNode)CardItemJson(p, i.Key)).ToArray());
            JsonArray maps = new JsonArray(p.Maps.Keys.Select(m => (JsonNode)MapJson(p, m)).ToArray());
            return R("1", ("session", p.Session), ("usergrouplist", groups), ("usercarddatas", CardsJson(p.Cards.Values)),
                ("userequipments", items), ("usercardequipments", cardItems), ("userresources", ResJson(p)), ("userquests", QuestsJson(p)),
                ("userbanquet", BanquetJson(p)), ("usermaps", maps), ("newsid", News().S("newsid")));
        }

        /// <summary>The register screen's rules; the message and its code (211/221/231 bad, 212/222 taken), or null.</summary>
        private string RegError(string u, string password, string name, out string code)
        {
            code = !Regex.IsMatch(name, "^[一-龥]{2,6}$") && !Regex.IsMatch(name, "^[a-zA-Z]{4,12}$") ? "211"
                : !Regex.IsMatch(u, "^[0-9a-zA-Z]{6,12}$") ? "221"
                : !Regex.IsMatch(password, "^[0-9a-zA-Z]{6,12}$") ? "231"
                : players.Values.Any(x => x.Name == name) ? "212"
                : players.ContainsKey(u) ? "222" : null;
            switch (code)
            {
                case "211": return "姓名必须为2 ~6位中文或者4 ~12位字母。";
                case "221": return "出入证号必须在6 ~12位之间，并且只能为数字或字母。";
                case "231": return "出入口令必须在6 ~12位之间，并且只能为数字或字母。";
                case "212": return "姓名已存在。";
                case "222": return "出入证号已存在。";
            }
            return null;
        }

        private JsonObject Register(Dictionary<string, string> f)
        {
            string code;
            string err = RegError(F(f, "u"), F(f, "key"), F(f, "n"), out code);
            if (err == null && !Regex.IsMatch(F(f, "e"), @"^\S+@\S+\.\S+$"))
            {
                code = "241";
                err = "电子邮箱格式不正确";
            }
            if (err != null)
            {
                return Msg(code, err);
            }
            string key = Guid.NewGuid().ToString("N").Substring(0, 16);
            pending[key] = new[] { F(f, "u"), F(f, "key"), F(f, "n") };
            return R("1", ("key", key));
        }

        private JsonObject RegisterByKey(Dictionary<string, string> f)
        {
            string[] r;
            if (T.Setting("regisopen") != "1")
            {
                return Msg("200", "账号已经发放完毕，下次再来吧。");
            }
            if (!pending.TryGetValue(F(f, "key"), out r))
            {
                return Msg("2", "注册码无效。");
            }
            string code;
            string err = RegError(r[0], r[1], r[2], out code);
            if (err != null)
            {
                return Msg(code, err);
            }
            pending.Remove(F(f, "key"));
            players[r[0]] = NewPlayer(r[0], Sha1Key(r[1]), r[2], 0);
            return R("1");
        }

        /// <summary>A new account from the settings' start values (start* rows).</summary>
        private Player NewPlayer(string u, string key, string name, int state)
        {
            Player p = new Player { U = u, Key = key, Name = name, State = state };
            p.Gold = int.Parse(T.Setting("startgold"));
            p.Food = int.Parse(T.Setting("startfood"));
            p.Faith = int.Parse(T.Setting("startfaith"));
            foreach (string part in T.Setting("startcards").Split('|'))
            {
                string[] a = part.Split(':');
                Card c = NewCard(a[0]);
                if (a.Length > 1)
                {
                    c.Skins = a[1].Split(',').ToList();
                    c.Skin = c.Skins[0];
                }
                p.Cards[c.Id] = c;
            }
            foreach (string[] a in Parts(T.Setting("startitems")))
            {
                p.Items[a[0]] = int.Parse(a[1]);
            }
            foreach (string[] a in Parts(T.Setting("startcardequip")))
            {
                p.CardItems[a[0] + "|" + a[1]] = 1;
                Equip(p.Cards[a[0]], a[1], true);
            }
            p.Groups[1] = p.Cards.Keys.First() + ",1,2";
            return p;
        }

        private Card NewCard(string id)
        {
            Row b = T.Get("Card", id);
            Card c = new Card { Id = id, Feat = 3 };
            c.Skins = T.All("Skin").Where(s => s.S("cardid") == id).Select(s => s.S("skinid")).Take(1).ToList();
            c.Skin = c.Skins[0];
            foreach (string k in Stats)
            {
                c.S[k] = b.I(k);
            }
            return c;
        }

        /// <summary>A card joins, or its loyalty rises by 5 if it is there already.</summary>
        private Card Gain(Player p, string id)
        {
            Card c;
            if (p.Cards.TryGetValue(id, out c))
            {
                c.Loyalty += 5;
                return c;
            }
            return p.Cards[id] = NewCard(id);
        }

        // ---- JSON of the player's state ----

        private static JsonObject Obj(Row r, params string[] keys)
        {
            JsonObject o = new JsonObject();
            foreach (string k in keys)
            {
                o[k] = r.S(k);
            }
            return o;
        }

        private JsonObject CardJson(Card c)
        {
            JsonObject o = new JsonObject
            {
                ["cardid"] = c.Id, ["skinid"] = c.Skin, ["haveskinids"] = string.Join(",", c.Skins), ["addskinid"] = c.Skin,
                ["state"] = c.State.ToString(), ["level"] = c.Level.ToString(), ["exp"] = c.Exp.ToString(),
                ["upexp"] = (c.Level * 100).ToString(), ["addexp"] = c.AddExp.ToString(), ["feat"] = c.Feat.ToString(),
                ["manual"] = "0", ["loyalty"] = c.Loyalty.ToString(), ["equipment_id_wq"] = c.Wq, ["equipment_id_fj"] = c.Fj,
            };
            foreach (string k in Stats)
            {
                o[k] = c.S[k].ToString();
            }
            return o;
        }

        private JsonArray CardsJson(IEnumerable<Card> cards)
        {
            return new JsonArray(cards.Select(c => (JsonNode)CardJson(c)).ToArray());
        }

        private static JsonObject ItemJson(string id, int count, int add)
        {
            return new JsonObject { ["equipmentid"] = id, ["countnumber"] = count.ToString(), ["addnumber"] = add.ToString() };
        }

        private static JsonObject CardItemJson(Player p, string key)
        {
            string[] a = key.Split('|');
            Card c = p.Cards[a[0]];
            return new JsonObject
            {
                ["cardid"] = a[0], ["equipmentid"] = a[1], ["countnumber"] = p.CardItems[key].ToString(),
                ["state"] = c.Wq == a[1] || c.Fj == a[1] ? "1" : "0",
            };
        }

        private int FengnaLeft(Player p)
        {
            return p.FengnaAt == 0 ? 0 : (int)Math.Max(0, int.Parse(T.Setting("fengnasecond")) - (Now() - p.FengnaAt));
        }

        private JsonObject ResJson(Player p)
        {
            return new JsonObject
            {
                ["gamename"] = p.Name, ["gold"] = p.Gold.ToString(), ["food"] = p.Food.ToString(), ["faith"] = p.Faith.ToString(),
                ["exp"] = p.Exp.ToString(), ["upexp"] = (p.Level * 100).ToString(), ["level"] = p.Level.ToString(),
                ["fengnasecond"] = FengnaLeft(p).ToString(),
            };
        }

        private static JsonObject BanquetJson(Player p)
        {
            return new JsonObject
            {
                ["cardid"] = p.BCard, ["state"] = p.BState.ToString(), ["type"] = p.BType.ToString(),
                ["readyendsecond"] = (p.BState == 2 ? Math.Max(0, p.BEnd - Now()) : 0).ToString(),
            };
        }

        private static int[] MapRec(Player p, string mapid)
        {
            int[] m;
            if (!p.Maps.TryGetValue(mapid, out m))
            {
                p.Maps[mapid] = m = new[] { 99, 0, 0, 0, 0 };
            }
            return m;
        }

        private static JsonObject MapJson(Player p, string mapid)
        {
            int[] m = MapRec(p, mapid);
            return new JsonObject
            {
                ["userid"] = p.U, ["mapid"] = mapid, ["bootyn"] = m[0].ToString(), ["en"] = m[1].ToString(),
                ["nn"] = m[2].ToString(), ["hn"] = m[3].ToString(), ["ln"] = m[4].ToString(),
            };
        }

        private static bool Cleared(Player p, string mapid)
        {
            int[] m;
            return p.Maps.TryGetValue(mapid, out m) && m[1] + m[2] + m[3] + m[4] > 0;
        }

        private Row News()
        {
            return T.All("News").LastOrDefault() ?? new Row();
        }

        private static int Have(Player p, string id)
        {
            int n;
            return p.Items.TryGetValue(id, out n) ? n : 0;
        }

        /// <summary>A card's stat with its skin and both equipment slots, as UserCardData.c_xxx computes it.</summary>
        private int CStat(Card c, string k)
        {
            return c.S[k] + T.Get("Skin", c.Skin).I(k) + (c.Wq != "" ? T.Get("Equipment", c.Wq).I(k) : 0) + (c.Fj != "" ? T.Get("Equipment", c.Fj).I(k) : 0);
        }

        private static void LevelUp(ref int exp, ref int level, Card c)
        {
            while (exp >= level * 100 && level < 99)
            {
                exp -= level * 100;
                level++;
                if (c != null)
                {
                    c.Feat += 3;
                }
            }
        }

        /// <summary>Pays out: resources, exp, items (merged by id) and the given cards, as a settlement object.</summary>
        private JsonObject Settle(Player p, int gold, int food, int faith, int exp, List<string[]> items, IEnumerable<Card> cards)
        {
            p.Gold += gold;
            p.Food += food;
            p.Faith += faith;
            p.Exp += exp;
            LevelUp(ref p.Exp, ref p.Level, null);
            OrderedDictionary<string, int> adds = new OrderedDictionary<string, int>();
            foreach (string[] a in items)
            {
                adds[a[0]] = (adds.ContainsKey(a[0]) ? adds[a[0]] : 0) + int.Parse(a[1]);
            }
            JsonArray list = new JsonArray();
            foreach (KeyValuePair<string, int> a in adds)
            {
                p.Items[a.Key] = Have(p, a.Key) + a.Value;
                list.Add(ItemJson(a.Key, p.Items[a.Key], a.Value));
            }
            return new JsonObject
            {
                ["exp"] = exp.ToString(), ["food"] = food.ToString(), ["faith"] = faith.ToString(), ["gold"] = gold.ToString(),
                ["userCardDatas"] = CardsJson(cards), ["userEquipments"] = list,
            };
        }

        // ---- actor ----

        /// <summary>The offering box: gifts in the settings' ranges, then empty for fengnasecond seconds (code 3).</summary>
        private JsonObject Fengna(Player p)
        {
            if (FengnaLeft(p) > 0)
            {
                return R("3");
            }
            p.FengnaAt = Now();
            int[] v = new[] { "fengnagold", "fengnafood", "fengnafaith" }.Select(k => T.Setting(k).Split('-').Select(int.Parse).ToArray())
                .Select(r => rng.Next(r[0], r[1] + 1)).ToArray();
            return R("1", ("settlement", Settle(p, v[0], v[1], v[2], 0, new List<string[]>(), new Card[0])));
        }

        private JsonObject ChangeSkin(Player p, Dictionary<string, string> f)
        {
            Card c;
            if (!p.Cards.TryGetValue(F(f, "cardid"), out c) || c.Skins.Count < 2)
            {
                return R("2");
            }
            c.Skin = c.Skins[(c.Skins.IndexOf(c.Skin) + 1) % c.Skins.Count];
            return R("1", ("usercarddata", CardJson(c)));
        }

        private void Equip(Card c, string id, bool use)
        {
            int type = T.Get("Equipment", id).I("type");
            if (type == 1 && (use || c.Wq == id))
            {
                c.Wq = use ? id : "";
            }
            if (type == 2 && (use || c.Fj == id))
            {
                c.Fj = use ? id : "";
            }
        }

        private JsonObject ChangeEquipment(Player p, Dictionary<string, string> f)
        {
            Card c;
            string id = F(f, "equipmentid");
            Row e = T.Get("Equipment", id);
            if (!p.Cards.TryGetValue(F(f, "cardid"), out c) || e == null || (e.I("type") != 1 && e.I("type") != 2)
                || !p.CardItems.ContainsKey(c.Id + "|" + id) || (F(f, "isuse") != "true" && c.Wq != id && c.Fj != id))
            {
                return R("2");
            }
            Equip(c, id, F(f, "isuse") == "true");
            return R("1");
        }

        /// <summary>Stat points: every stat may only rise, and by no more in all than the feat spent.</summary>
        private JsonObject ChangeCardData(Player p, Dictionary<string, string> f)
        {
            Card c;
            if (!p.Cards.TryGetValue(F(f, "cardid"), out c))
            {
                return R("2");
            }
            int rise = Raised.Sum(k => N(f, k) - c.S[k]);
            int feat = N(f, "feat");
            if (Raised.Any(k => N(f, k) < c.S[k]) || feat < 0 || rise > c.Feat - feat)
            {
                return R("2");
            }
            foreach (string k in Raised)
            {
                c.S[k] = N(f, k);
            }
            c.Feat -= rise;
            return R("1", ("usercarddata", CardJson(c)));
        }

        // ---- banquet ----

        private JsonObject BanquetReady(Player p, Dictionary<string, string> f)
        {
            Row b = T.Get("Banquet", F(f, "type"));
            if (p.BState == 2 || b == null || !p.Cards.ContainsKey(F(f, "cardid")))
            {
                return R("3");
            }
            if (p.Gold < b.I("gold") || p.Food < b.I("food"))
            {
                return R("2");
            }
            p.Gold -= b.I("gold");
            p.Food -= b.I("food");
            p.BCard = F(f, "cardid");
            p.BType = b.I("type");
            p.BState = 2;
            p.BEnd = Now() + b.I("redaytime");
            return R("1", ("userbanquet", BanquetJson(p)), ("userresources", ResJson(p)));
        }

        /// <summary>Fast preparation: one item 30001 for each hour (begun) still left.</summary>
        private JsonObject BanquetFast(Player p)
        {
            long left = Math.Max(0, p.BEnd - Now());
            int hours = left > 0 ? (int)((left - 1) / 3600 + 1) : 0;
            if (p.BState != 2)
            {
                return R("2");
            }
            if (Have(p, "30001") < hours)
            {
                return R("3");
            }
            p.Items["30001"] = Have(p, "30001") - hours;
            p.BEnd = Now();
            return R("1", ("userbanquet", BanquetJson(p)), ("userequipment", ItemJson("30001", p.Items["30001"], -hours)));
        }

        /// <summary>When ready: sumcount guests from the type's pool (settings banquetN) join, or their loyalty rises.</summary>
        private JsonObject BanquetSubmit(Player p)
        {
            if (p.BState != 2 || Now() < p.BEnd)
            {
                return R("2");
            }
            Row b = T.Get("Banquet", p.BType.ToString());
            List<Card> cards = T.Setting("banquet" + p.BType).Split(',', StringSplitOptions.RemoveEmptyEntries).OrderBy(x => rng.Next())
                .Take(Math.Max(1, b.I("sumcount"))).Select(id => Gain(p, id)).ToList();
            p.BState = 1;
            return R("1", ("settlement", Settle(p, 0, 0, 0, 0, new List<string[]>(), cards)), ("userbanquet", BanquetJson(p)));
        }

        // ---- equipment ----

        /// <summary>A blueprint makes the equipment whose id is the blueprint's id; gold and materials are paid.
        /// The client takes gold and materials off by itself, so the settlement carries only the made item.</summary>
        private JsonObject Develop(Player p, Dictionary<string, string> f)
        {
            Row bp = T.Get("Blueprint", F(f, "blueprintid"));
            if (bp == null || T.Get("Equipment", bp.S("blueprintid")) == null)
            {
                return R("4");
            }
            List<string[]> need = Parts(bp.S("needequipments"));
            if (p.Gold < bp.I("gold"))
            {
                return R("2");
            }
            if (need.Any(a => Have(p, a[0]) < int.Parse(a[1])))
            {
                return R("3");
            }
            p.Gold -= bp.I("gold");
            foreach (string[] a in need)
            {
                p.Items[a[0]] -= int.Parse(a[1]);
            }
            return R("1", ("settlement", Settle(p, 0, 0, 0, 0, new List<string[]> { new[] { bp.S("blueprintid"), "1" } }, new Card[0])));
        }

        /// <summary>A gift raises loyalty by rarity x count; a weapon or armour (type 1, 2) goes to the card's own items.</summary>
        private JsonObject Gift(Player p, Dictionary<string, string> f)
        {
            string id = F(f, "equipmentid");
            int count = N(f, "count");
            Row e = T.Get("Equipment", id);
            Card c;
            if (e == null || e.I("giftflag") != 1 || count <= 0 || Have(p, id) < count || !p.Cards.TryGetValue(F(f, "cardid"), out c)
                || (e.I("type") <= 2 && count != 1))
            {
                return R("2");
            }
            if (e.S("cardids").Length > 0 && !e.S("cardids").Split(',').Contains(c.Id))
            {
                return R("3");
            }
            p.Items[id] -= count;
            c.Loyalty += Math.Max(1, e.I("rarity")) * count;
            JsonObject r = R("1", ("usercarddata", CardJson(c)));
            if (e.I("type") == 1 || e.I("type") == 2)
            {
                string key = c.Id + "|" + id;
                p.CardItems[key] = (p.CardItems.ContainsKey(key) ? p.CardItems[key] : 0) + count;
                r["usercardequipment"] = CardItemJson(p, key);
            }
            return r;
        }

        /// <summary>Selling pays sellgold x count; the client takes the items off by itself.</summary>
        private JsonObject Sell(Player p, Dictionary<string, string> f)
        {
            string id = F(f, "equipmentid");
            int count = N(f, "count");
            Row e = T.Get("Equipment", id);
            if (e == null || e.I("sellflag") != 1 || count <= 0 || Have(p, id) < count)
            {
                return R("2");
            }
            p.Items[id] -= count;
            return R("1", ("settlement", Settle(p, e.I("sellgold") * count, 0, 0, 0, new List<string[]>(), new Card[0])));
        }

        // ---- quests ----

        /// <summary>Quests offered: those whose prerequisite (QuestCond.need) is handed in, and that are not handed in within
        /// their cycle (1 once, 3 a day, 4 a week, 5 thirty days).</summary>
        private IEnumerable<Row> Offered(Player p)
        {
            foreach (Row q in T.All("Quests"))
            {
                string need = (T.Get("QuestCond", q.S("questsid")) ?? new Row()).S("need");
                long done;
                int cycle = q.I("cycle");
                long period = cycle == 3 ? 86400 : cycle == 4 ? 7 * 86400 : cycle == 5 ? 30 * 86400 : long.MaxValue;
                bool handedIn = p.QuestDone.TryGetValue(q.S("questsid"), out done) && Now() - done < period;
                if (!handedIn && (need == "" || p.QuestDone.ContainsKey(need)))
                {
                    yield return q;
                }
            }
        }

        private JsonArray QuestsJson(Player p)
        {
            JsonArray list = new JsonArray();
            foreach (Row q in Offered(p))
            {
                bool complete;
                bool accepted = p.Quests.TryGetValue(q.S("questsid"), out complete);
                list.Add(new JsonObject
                {
                    ["questsid"] = q.S("questsid"), ["acceptflag"] = accepted ? "1" : "0", ["accept"] = accepted, ["complete"] = complete,
                });
            }
            return list;
        }

        /// <summary>Accepting; a quest whose condition is "none" is complete at once, a "map" one when that map is cleared.</summary>
        private JsonObject AcceptQuest(Player p, Dictionary<string, string> f)
        {
            string id = F(f, "questsid");
            if (p.Quests.ContainsKey(id) || !Offered(p).Any(q => q.S("questsid") == id))
            {
                return R("2");
            }
            p.Quests[id] = (T.Get("QuestCond", id) ?? new Row()).S("cond") == "none";
            return R("1");
        }

        private void MapCleared(Player p, string mapid)
        {
            foreach (string id in p.Quests.Keys.ToList())
            {
                Row c = T.Get("QuestCond", id);
                if (c != null && c.S("cond") == "map" && c.S("value") == mapid)
                {
                    p.Quests[id] = true;
                }
            }
        }

        private JsonObject SubmitQuest(Player p, Dictionary<string, string> f)
        {
            string id = F(f, "questsid");
            bool complete;
            Row q = T.Get("Quests", id);
            if (q == null || !p.Quests.TryGetValue(id, out complete) || !complete)
            {
                return R("2");
            }
            p.Quests.Remove(id);
            p.QuestDone[id] = Now();
            List<string[]> items = Parts((T.Get("QuestCond", id) ?? new Row()).S("items"));
            return R("1", ("settlement", Settle(p, q.I("gold"), q.I("food"), q.I("faith"), q.I("exp"), items, new Card[0])));
        }

        // ---- shop ----

        /// <summary>Redeem codes: 2 unknown, 3 used (once an account; "uses" > 0 limits the uses over all accounts).</summary>
        private JsonObject Redeem(Player p, Dictionary<string, string> f)
        {
            string key = F(f, "key");
            Row c = T.Get("Codes", key);
            if (c == null)
            {
                return R("2");
            }
            int used;
            codeUses.TryGetValue(key, out used);
            if (p.Codes.Contains(key) || (c.I("uses") > 0 && used >= c.I("uses")))
            {
                return R("3");
            }
            p.Codes.Add(key);
            codeUses[key] = used + 1;
            List<Card> cards = c.S("cards").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => Gain(p, id)).ToList();
            return R("1", ("settlement", Settle(p, c.I("gold"), c.I("food"), c.I("faith"), c.I("exp"), Parts(c.S("items")), cards)));
        }
    }
}
