/*
 * Checks the client's table and packet code on its own: XMLMiniParser, CSVParser feeding LangData,
 * and DataEncryptor for tables and packets. The constructor applies the fixture's settings before
 * any test.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using Xunit;

// The data tables and the packets: XMLMiniParser, CSVParser into LangData, DataEncryptor.
public class TableTests : IClassFixture<ServerFixture>
{
	readonly ServerFixture f;
	public TableTests(ServerFixture f) { this.f = f; PlayerStart.ApplySettings(f.Settings); }

	[Fact]
	public void XmlTableGivesSystemAttributesThenOneRowPerBody()
	{
		// The result's row 0 holds the system element's attributes, and each body element adds one
		// row: two bodies here, three rows in all.
		ArrayList t = XMLMiniParser.ParseString("<?xml version=\"1.0\"?>\n<system ver=\"3\" >\n<body Index=\"1\" Name=\"a\"/>\n<body Index=\"2\" Name=\"b\"/>\n</system>", EUtil.DataType.MasterData);
		Assert.Equal(3, t.Count);
		Assert.Equal("3", ((Hashtable)t[0])["ver"]);
		Assert.Equal("2", ((Hashtable)t[2])["Index"]);
		Assert.Equal("b", ((Hashtable)t[2])["Name"]);
		// With no body elements only the attribute row is left, and the attributes are read with
		// or without a space before the closing bracket.
		Assert.Single(XMLMiniParser.ParseString("<system ver=\"1\" ></system>", EUtil.DataType.MasterData));
		Assert.Equal("4", ((Hashtable)XMLMiniParser.ParseString("<system ver=\"4\"></system>", EUtil.DataType.MasterData)[0])["ver"]);
	}

	[Fact]
	public void CsvTextsGoToTheirTableWithCommasRestored()
	{
		// LangData is emptied first so that only the rows loaded here are present.
		LangData.Reset();
		// "@@" in a CSV field stands for a comma, so "Hello@@ world" comes out as "Hello, world".
		Assert.True(CSVParser.LoadFile(EUtil.CSVType.Text_UI, Encoding.UTF8.GetBytes("Text_9001,Hello@@ world\nText_9002,Bye\n")));
		Assert.True(CSVParser.LoadFile(EUtil.CSVType.Text_Error, Encoding.UTF8.GetBytes("9003,Bad thing\n")));
		Assert.Equal("Hello, world", LangData.Get("Text_9001"));
		Assert.Equal("Bye", LangData.Get("Text_9002"));
		// Error texts are looked up by their bare key through GetError, without the Text_ prefix.
		Assert.Equal("Bad thing", LangData.GetError("9003"));
		// A leading blank line does not stop the rows after it from loading.
		Assert.True(CSVParser.LoadFile(EUtil.CSVType.Text_UI, Encoding.UTF8.GetBytes("\nText_9004,After a blank line\n")));
		Assert.Equal("After a blank line", LangData.Get("Text_9004"));
	}

	[Fact]
	public void TablesEncryptedByTheServerDecryptOnTheClient()
	{
		string plain = "<system ver=\"1\"><body Index=\"7\"/></system>";
		// Data encrypted by the server with the settings' DataKey decrypts on the client, and the
		// client's own eData also round-trips.
		Assert.Equal(plain, DataEncryptor.dData(GameServer.GameServerHost.Encrypt(plain, f.Settings.DataKey)));
		Assert.Equal(plain, DataEncryptor.dData(DataEncryptor.eData(plain)));
	}

	[Fact]
	public void PacketBodyIsBase64OfTheRequestJson()
	{
		SocketJSONObject arg = new SocketJSONObject(SocketJSONObject.Type.ARRAY);
		arg.Add(12);
		arg.Add("guest");
		SocketJSONObject p = new SocketJSONObject(SocketJSONObject.Type.OBJECT);
		p.AddField("pN", "userlogin");
		p.AddField("arg", arg);
		string json = DataEncryptor.DecryptData(DataEncryptor.EncryptData(p));
		Assert.Equal("{\"pN\":\"userlogin\",\"arg\":[12,\"guest\"]}", json);
		SocketJSONObject back = new SocketJSONObject(json);
		Assert.Equal("userlogin", back.GetField("pN").str);
		Assert.Equal(12, int.Parse(back.GetField("arg")[0].ToString()));
		// ToString on a string element keeps its JSON quotes, while a number element parses back
		// as 12.
		Assert.Equal("\"guest\"", back.GetField("arg")[1].ToString());
	}
}
