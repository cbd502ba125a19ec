// Plain stand-in for the game's server, not the real server: map runs and a plain round-by-round fight, written
// as the replay entries that BattleData.createByJson reads and BattleController plays: R (round), A (actor's turn),
// D (hits: attack types 1001 melee, 1002 staff, 3001 danmaku; damage types 0 miss, 1 hit, 2 blocked, 3 critical),
// S (spell card) and B (buffs: hp_recover and stat values). Tags: players 0.., enemies 10..
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Game
    {
        /// <summary>Team slots in order: the leader first, then as map/mapdata places the rest.</summary>
        private static readonly int[][] Slots = { new[] { 1, 2 }, new[] { 1, 4 }, new[] { 1, 0 }, new[] { 2, 3 }, new[] { 2, 1 }, new[] { 0, 3 }, new[] { 0, 1 } };
        private static readonly string[] FightStats = { "atk_mel", "atk_rang", "def", "hitrate", "avoid", "crit", "block", "speed", "lucky" };
        private static readonly string[] Difficulties = { "easy", "normal", "hard", "lunatic" };

        private class Fighter
        {
            public int Tag, X, Y, Hp, Max, AtkType;
            public bool Pc, DefUsed;
            public string Id, SkinId, CSkin;
            public Row Atk, Def, Aid;
            public Dictionary<string, int> St = new Dictionary<string, int>();

            public bool Alive
            {
                get { return Hp > 0; }
            }

            public JsonObject Json()
            {
                return new JsonObject
                {
                    ["tag"] = Tag.ToString(), ["skinid"] = SkinId, ["cskinid"] = CSkin, ["atktype"] = AtkType.ToString(), ["summon"] = "0",
                    ["hp"] = Hp.ToString(), ["hpmax"] = Max.ToString(), ["mappointx"] = X.ToString(), ["mappointy"] = Y.ToString(),
                };
            }
        }

        /// <summary>One fight: the two sides, the spell points of each side and the entries written so far.</summary>
        private class Fight
        {
            public List<Fighter> Team = new List<Fighter>(), Foes = new List<Fighter>();
            public JsonArray Log = new JsonArray();
            public int[] Pts = new int[2];
            public Random Rng;

            /// <summary>1 all enemies down, -1 the leader down, 0 going on.</summary>
            public int Outcome()
            {
                return !Team[0].Alive ? -1 : Foes.All(e => !e.Alive) ? 1 : 0;
            }

            public void Entry(string cmd, string idKey, int id, params (string, JsonNode)[] fields)
            {
                JsonObject o = new JsonObject
                {
                    ["cmd"] = cmd, [idKey] = id.ToString(),
                    ["points"] = Math.Min(Pts[0], 99).ToString("D2") + Math.Min(Pts[1], 99).ToString("D2"),
                };
                foreach ((string k, JsonNode v) in fields)
                {
                    o[k] = v;
                }
                Log.Add(o);
            }

            public static JsonObject Target(Fighter x, string type, int value)
            {
                return new JsonObject { ["target"] = x.Tag.ToString(), ["type"] = type, ["value"] = value.ToString() };
            }

            /// <summary>A turn: a spell card when the side has the points (aid when a friend is below half, else attack,
            /// else defence once), otherwise a plain hit on the front-most foe.</summary>
            public void Act(Fighter a)
            {
                List<Fighter> friends = (a.Pc ? Team : Foes).Where(x => x.Alive).ToList();
                List<Fighter> foes = (a.Pc ? Foes : Team).Where(x => x.Alive).ToList();
                int side = a.Pc ? 0 : 1;
                Row spell = a.Aid != null && Pts[side] >= a.Aid.I("spell_point") && friends.Any(x => x.Hp * 2 < x.Max) ? a.Aid
                    : a.Atk != null && Pts[side] >= a.Atk.I("spell_point") ? a.Atk
                    : a.Def != null && !a.DefUsed && Pts[side] >= a.Def.I("spell_point") ? a.Def : null;
                if (spell == null)
                {
                    Fighter t = foes.OrderBy(x => a.Pc ? x.X : -x.X).ThenBy(x => x.Hp).ThenBy(x => x.Tag).First();
                    Pts[side]++;
                    JsonObject hit = Hit(a, t, 1);
                    Entry("D", "attackid", a.Tag, ("unattack", new JsonArray(hit)));
                    return;
                }
                Pts[side] -= spell.I("spell_point");
                Entry("S", "attackid", a.Tag, ("spellid", spell.S("spellid")), ("spellname", spell.S("name")), ("spelltype", spell.S("type")));
                double rate = spell.D("spell_rate");
                JsonArray targets = new JsonArray();
                if (spell == a.Atk)
                {
                    foreach (Fighter t in foes)
                    {
                        targets.Add(Hit(a, t, rate));
                    }
                    Entry("D", "attackid", a.Tag, ("unattack", targets));
                    return;
                }
                if (spell == a.Aid)
                {
                    foreach (Fighter x in friends.Where(x => x.Hp < x.Max))
                    {
                        int v = Math.Min(x.Max - x.Hp, (int)((a.St["atk_rang"] + 10) * rate));
                        x.Hp += v;
                        targets.Add(Target(x, "hp_recover", v));
                    }
                }
                else
                {
                    a.DefUsed = true;
                    foreach (Fighter x in friends)
                    {
                        x.St["def"] += (int)(5 * rate);
                        targets.Add(Target(x, "def", (int)(5 * rate)));
                    }
                }
                Entry("B", "attackid", a.Tag, ("targets", targets));
            }

            /// <summary>One hit: chance 75 + hitrate - avoid (10..98), damage atk - def/2 (x rate, +-10%), critical
            /// x1.5 at crit + lucky/4 %, else blocked /2 at the target's block %.</summary>
            private JsonObject Hit(Fighter a, Fighter t, double rate)
            {
                int type = a.AtkType == 3 ? 3001 : a.AtkType == 2 ? 1002 : 1001;
                int atk = type == 3001 ? a.St["atk_rang"] : a.St["atk_mel"];
                int damage = 0, kind = 0;
                if (Rng.Next(100) < Math.Clamp(75 + a.St["hitrate"] - t.St["avoid"], 10, 98))
                {
                    damage = Math.Max(1, (int)((atk - t.St["def"] / 2.0) * rate * (0.9 + Rng.NextDouble() * 0.2)));
                    kind = 1;
                    if (Rng.Next(100) < Math.Clamp(a.St["crit"] + a.St["lucky"] / 4, 0, 50))
                    {
                        damage = damage * 3 / 2;
                        kind = 3;
                    }
                    else if (Rng.Next(100) < Math.Clamp(t.St["block"], 0, 40))
                    {
                        damage = Math.Max(1, damage / 2);
                        kind = 2;
                    }
                    t.Hp = Math.Max(0, t.Hp - damage);
                }
                return new JsonObject
                {
                    ["unattackid"] = t.Tag.ToString(), ["attacktype"] = type.ToString(), ["damage"] = damage.ToString(),
                    ["damagetype"] = kind.ToString(), ["vhp"] = "0", ["rdamage"] = "0",
                };
            }
        }

        /// <summary>Starts a run on an open map at an offered difficulty; the team goes to its slots (code 2 map locked
        /// or difficulty not offered, 300 team not valid).</summary>
        private JsonObject MapData(Player p, Dictionary<string, string> f)
        {
            Row map = T.Get("Map", F(f, "mapid"));
            int diff = N(f, "difficulty"), group = N(f, "groupid");
            if (map == null || diff < 1 || diff > 4 || map.I(Difficulties[diff - 1]) != 1 || (map.S("needmapid") != "" && !Cleared(p, map.S("needmapid"))))
            {
                return R("2");
            }
            List<string> ids = F(f, "data").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(',')[0]).ToList();
            if (group < 1 || ids.Count == 0 || ids.Count > Slots.Length || ids.Distinct().Count() != ids.Count
                || ids.Any(id => !p.Cards.ContainsKey(id) || map.S("notcardids").Split(',').Contains(id)))
            {
                return R("300");
            }
            string data = string.Join(";", ids.Select((id, i) => id + "," + Slots[i][0] + "," + Slots[i][1]));
            p.Groups[group] = data;
            p.Run = new Run { MapId = map.S("mapid"), Diff = diff, Group = group };
            return R("1", ("usergroup", new JsonObject { ["groupid"] = group.ToString(), ["actorData"] = data }));
        }

        private Row Spell(string id, int level)
        {
            Row s = T.Get("Spell", id);
            return s != null && s.I("need_level") <= level ? s : null;
        }

        /// <summary>The next stage of the run: team check (300), food and faith (101), the fight, and its pay.</summary>
        private JsonObject Battle(Player p, Dictionary<string, string> f)
        {
            Run run = p.Run;
            Row map = run == null ? null : T.Get("Map", run.MapId);
            List<Row> stages = map == null ? new List<Row>() : T.All("Stage").Where(s => s.S("mapid") == run.MapId).OrderBy(s => s.I("orderid")).ToList();
            if (run == null || run.Stage >= stages.Count)
            {
                return R("300");
            }
            Row stage = stages[run.Stage];
            Fight fight = new Fight { Rng = rng };
            HashSet<string> seen = new HashSet<string>();
            int food = 0, faith = 0;
            foreach (string part in F(f, "data").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] a = part.Split(',');
                Card c;
                int x = 0, y = 0;
                if (a.Length < 3 || !p.Cards.TryGetValue(a[0], out c) || !int.TryParse(a[1], out x) || !int.TryParse(a[2], out y)
                    || !seen.Add(a[0]) || !seen.Add(x + "," + y) || !Slots.Any(s => s[0] == x && s[1] == y)
                    || map.S("notcardids").Split(',').Contains(c.Id) || (p.BState == 2 && p.BCard == c.Id))
                {
                    return R("300");
                }
                Row skin = T.Get("Skin", c.Skin);
                food += skin.I("use_food");
                faith += skin.I("use_faith");
                Fighter t = new Fighter
                {
                    Tag = fight.Team.Count, X = x, Y = y, Pc = true, Id = c.Id, SkinId = c.Skin, CSkin = c.Skin, AtkType = skin.I("atktype"),
                    Max = CStat(c, "hp"), Atk = Spell(skin.S("spell_card_id_atk"), c.Level), Def = Spell(skin.S("spell_card_id_def"), c.Level),
                    Aid = Spell(skin.S("spell_card_id_aid"), c.Level),
                };
                int hp;
                t.Hp = run.Hp.TryGetValue(c.Id, out hp) ? Math.Min(hp, t.Max) : t.Max;
                foreach (string k in FightStats)
                {
                    t.St[k] = CStat(c, k);
                }
                fight.Team.Add(t);
            }
            string itemId = F(f, "equipmentid");
            Row item = itemId == "" ? null : T.Get("Equipment", itemId);
            if (fight.Team.Count == 0 || fight.Team[0].X != 1 || fight.Team[0].Y != 2
                || (itemId != "" && (item == null || item.I("useflag") != 1 || Have(p, itemId) <= 0)))
            {
                return R("300");
            }
            if (food > p.Food || faith > p.Faith)
            {
                return R("101");
            }
            p.Food -= food;
            p.Faith -= faith;
            p.Groups[run.Group] = F(f, "data");
            double m = 1 + 0.3 * (run.Diff - 1);
            foreach (string[] a in Parts(stage.S("enemies")))
            {
                Row e = T.Get("EnemyData", a[0]);
                Fighter t = new Fighter
                {
                    Tag = 10 + fight.Foes.Count, X = int.Parse(a[1]), Y = int.Parse(a[2]), Id = a[0], SkinId = e.S("skinid"), CSkin = e.S("cskinid"),
                    AtkType = e.I("atktype"), Atk = T.Get("Spell", e.S("spellid")),
                };
                t.Max = t.Hp = (int)(e.I("hp") * m);
                foreach (string k in FightStats)
                {
                    t.St[k] = k == "atk_mel" || k == "atk_rang" || k == "def" ? (int)(e.I(k) * m) : e.I(k);
                }
                fight.Foes.Add(t);
            }
            JsonArray playerJson = new JsonArray(fight.Team.Select(t => (JsonNode)t.Json()).ToArray());
            JsonArray enemyJson = new JsonArray(fight.Foes.Select(t => (JsonNode)t.Json()).ToArray());
            if (item != null)
            {
                p.Items[itemId]--;
                JsonArray targets = new JsonArray();
                foreach (Fighter x in fight.Team.Where(x => x.Alive))
                {
                    int heal = Math.Min(item.I("hp"), x.Max - x.Hp);
                    if (heal > 0)
                    {
                        x.Hp += heal;
                        targets.Add(Fight.Target(x, "hp_recover", heal));
                    }
                    foreach (string k in FightStats.Where(k => item.I(k) != 0))
                    {
                        x.St[k] += item.I(k);
                        targets.Add(Fight.Target(x, k, item.I(k)));
                    }
                }
                fight.Entry("B", "attackid", fight.Team[0].Tag, ("targets", targets));
            }
            int rounds = T.Setting("maxrounds").Length > 0 ? int.Parse(T.Setting("maxrounds")) : 15;
            for (int round = 1; round <= rounds && fight.Outcome() == 0; round++)
            {
                fight.Entry("R", "rounds", round);
                foreach (Fighter a in fight.Team.Concat(fight.Foes).Where(x => x.Alive).OrderByDescending(x => x.St["speed"]).ThenBy(x => x.Tag).ToList())
                {
                    if (a.Alive && fight.Outcome() == 0)
                    {
                        fight.Entry("A", "actorid", a.Tag);
                        fight.Act(a);
                    }
                }
            }
            bool win = fight.Outcome() == 1;
            List<Card> cards = fight.Team.Select(t => p.Cards[t.Id]).ToList();
            foreach (Fighter t in fight.Team)
            {
                run.Hp[t.Id] = t.Hp;
            }
            int[] rec = MapRec(p, run.MapId);
            int next = 0, exp = 0, gold = 0;
            List<string[]> loot = new List<string[]>();
            if (win)
            {
                double pay = new[] { 1, 1.5, 2, 3 }[run.Diff - 1];
                exp = (int)(stage.I("exp") * pay);
                gold = (int)(stage.I("gold") * pay);
                foreach (string[] l in Parts(stage.S("loot")))
                {
                    if (rec[0] >= int.Parse(l[1]) && rng.Next(100) < int.Parse(l[2]))
                    {
                        rec[0] -= int.Parse(l[1]);
                        loot.Add(l);
                    }
                }
                if (run.Stage + 1 < stages.Count)
                {
                    run.Stage++;
                    next = 1;
                }
                else
                {
                    rec[run.Diff]++;
                    p.Run = null;
                    MapCleared(p, run.MapId);
                }
            }
            else
            {
                p.Run = null;
            }
            foreach (Card c in cards)
            {
                c.AddExp = exp;
                c.Exp += exp;
                LevelUp(ref c.Exp, ref c.Level, c);
            }
            JsonObject itemData = Obj(stage, "mapitemid", "mapid", "flowids", "battle_e", "battle_t", "battle_b", "battle_o", "battle_bgm");
            itemData["difficulty"] = run.Diff.ToString();
            JsonObject result = new JsonObject
            {
                ["result"] = win ? "1" : "0", ["nextFlag"] = next.ToString(),
                ["settlement"] = Settle(p, gold, 0, 0, exp, loot, new Card[0]), ["userCardDatas"] = CardsJson(cards),
            };
            return R("1", ("battledata", new JsonObject
            {
                ["itemData"] = itemData, ["player"] = playerJson, ["enemys"] = enemyJson, ["battleData"] = fight.Log,
                ["userMap"] = MapJson(p, run.MapId), ["battleResult"] = result, ["macgic"] = fight.Pts[0].ToString(),
            }));
        }
    }
}
