using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using Xunit;

public class RulesTests
{
    /// <summary>The form field is DES (key: the first 8 bytes of the key string, zero IV) in upper-case hex.</summary>
    [Fact]
    public void EncryptedFormDecryptsWithTheKeyRule()
    {
        string hex = DES.strEncryptDES("u=tester01&v=1.0.0", "YOUR_DES_KEY");
        Assert.Matches("^[0-9A-F]+$", hex);
        using (System.Security.Cryptography.DES des = System.Security.Cryptography.DES.Create())
        {
            des.Key = Encoding.UTF8.GetBytes("YOUR_DES_KEY".Substring(0, 8));
            des.IV = new byte[8];
            byte[] plain = des.DecryptCbc(Convert.FromHexString(hex), des.IV);
            Assert.Equal("u=tester01&v=1.0.0", Encoding.UTF8.GetString(plain));
        }
        Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", "abc".Sha1());
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", DES.MD5Encrypt32("abc"));
    }

    /// <summary>A saved table is base64 of gzip; UnZip gives the text back and refuses anything else.</summary>
    [Fact]
    public void UnZipReadsBase64Gzip()
    {
        MemoryStream ms = new MemoryStream();
        using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal, true))
        {
            gz.Write(Encoding.UTF8.GetBytes("[{\"name\":\"宴会\"}]"));
        }
        Assert.Equal("[{\"name\":\"宴会\"}]", FileTool.UnZip(Convert.ToBase64String(ms.ToArray())));
        Assert.ThrowsAny<Exception>(() => FileTool.UnZip("not base64!"));
    }

    /// <summary>Table rows: a banquet's time text and a blueprint's need list; the player's quest list.</summary>
    [Fact]
    public void TableRowsParse()
    {
        Banquet banquet = Banquet.createByJson(JsonMapper.ToObject(
            "{\"type\":\"1\",\"name\":\"b\",\"level\":\"1\",\"gold\":\"5\",\"food\":\"6\",\"faith\":\"0\",\"redaytime\":\"90125\"}"));
        Assert.Equal("25:02:05", banquet.readytime);
        BluePrint print = BluePrint.createByJson(JsonMapper.ToObject("{\"blueprintid\":\"1\",\"name\":\"n\",\"type\":\"3\","
            + "\"typename\":\"t\",\"typelevel\":\"1\",\"gold\":\"10\",\"developtype\":\"0\",\"needequipments\":\"e1,2|e7,1\"}"));
        Assert.Equal("t", print.type_name);
        Assert.Equal(new[] { "e1:2", "e7:1" }, print.needequipments.ConvertAll(n => n.equipmentid + ":" + n.count).ToArray());
        print = BluePrint.createByJson(JsonMapper.ToObject("{\"blueprintid\":\"2\",\"name\":\"n\",\"type\":\"3\","
            + "\"typename\":\"t\",\"typelevel\":\"1\",\"gold\":\"10\",\"developtype\":\"0\",\"needequipments\":\"\"}"));
        Assert.Empty(print.needequipments);
        // A quest handed in without being accepted is listed once.
        PlayerData.Instance.updateUserQuests(JsonMapper.ToObject("[{\"questsid\":\"1001\",\"acceptflag\":\"0\",\"accept\":false,\"complete\":true}]"));
        Assert.True(PlayerData.Instance.getUserQuest("1001").complete);
    }

    /// <summary>The downloaded tables resolve every id that a skin or the player's cards name; teams round-trip.</summary>
    [Fact]
    public void DownloadedTablesResolveTheirIds()
    {
        using (Player p = new Player())
        {
            p.LogIn();
            JsonData skins = JsonMapper.ToObject(FileTool.ReadStringFromFile(Path.Combine(p.DataPath, "Skin")));
            Assert.True(skins.Count > 2);
            for (int i = 0; i < skins.Count; i++)
            {
                CardSkin skin = GameData.Instance.getSkinData((string)skins[i]["skinid"]);
                Assert.NotNull(GameData.Instance.getCardData(skin.cardid));
                Assert.NotNull(skin.spellCardAtk);
                Assert.NotNull(skin.spellCardDef);
                Assert.NotNull(skin.spellCardAid);
            }
            foreach (UserCardData card in PlayerData.Instance.getUserCardData())
            {
                Assert.NotNull(GameData.Instance.getCardData(card.cardId));
                Assert.NotNull(card.skin);
            }
            // A team is sent back in the form it came in: "card,x,y;card,x,y", tags in list order.
            UserGroup group = UserGroup.getUserGroup(JsonMapper.ToObject("{\"groupid\":\"2\",\"actorData\":\"ATH0001,1,2;ATH0001,2,3\"}"));
            Assert.Equal(new[] { 0, 1 }, group.actorList.ConvertAll(a => a.tag).ToArray());
            Assert.Equal(group.actorList[0].userCardData.c_hp(), group.actorList[0].hp);
            Assert.Equal("ATH0001,1,2;ATH0001,2,3", group.GetData());
        }
    }
}
