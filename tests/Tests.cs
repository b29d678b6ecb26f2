using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using SolroDex;
using ZXing;
using ZXing.QrCode;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Tests
{
    const string Ann = "{\"displayName\":\"Ann Lee\",\"userPrincipalName\":\"ann@tenant.example\",\"givenName\":\"Ann\",\"surname\":\"Lee\",\"telephoneNumber\":\"+1 555 0100\",\"error\":null}\n";
    const string Page = "sign-in page: login.microsoftonline.com\n";

    static string Run(string input)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(input));
        Console.SetOut(output);
        Host.Main().Wait();
        return output.ToString();
    }

    static string Camera(string text)
    {
        var qr = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 99, 99);
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, [.. "P5 99 99 255\n"u8, .. Enumerable.Range(0, 9801).Select(i => qr[i % 99, i / 99] ? (byte)0 : (byte)255)]);
        return $"camera {path}\n";
    }

    [Fact]
    public void LoginAsksTheAccountThenUsesTheCacheUntilSignOut() =>
        Assert.Equal(Page + "account: " + Ann + Ann + "Ok to log out\n" + Page + Ann, Run("login\nann@tenant.example\nlogin ann@tenant.example\nsignout\nlogin ann@tenant.example\n"));

    [Fact]
    public void NoTelephoneNumberIsNotListed() => Assert.Contains("\"Kay\",\"telephoneNumber\":\"Not Listed.\",\"error\":null}", Run("login bob@tenant.example\n"));

    [Fact]
    public void RefusedAccountGivesOnlyAnError() =>
        Assert.Matches("^(sign-in.*\n)+{(\"\\w+\":null,){5}\"error\":\".+\"}\n$", Run("login nobody@tenant.example\n"));

    [Fact]
    public void ScanSuHandsTheUuidToItsPage() =>
        Assert.Equal("start: ScanSuActivity\nservice start: Preloading\nload: file:///android_asset/HTML/bcSuccess.html\njs: SetUUID('abc-123')\nservice stop: Preloading\nfinish: ScanSuActivity\n",
            Run("start ScanSuActivity uuid=abc-123\nback\n"));

    [Fact]
    public void ForcedUpdatePwdCannotBeLeft()
    {
        Assert.Matches("HTML/UpdatePwd.html\n(toast: Please update your password first\n){2}$", Run("start UpdatePwdActivity type=1\nback\ntap upBack\n"));
        Assert.Equal("Update password", Activity.Stack[^1].FindViewById<TextView>(Resource.Id.tv_update).Text);
        Assert.EndsWith("service stop: Preloading\nfinish: UpdatePwdActivity\n", Run("start UpdatePwdActivity\nback\n"));
    }

    [Fact]
    public async Task LoginQrOpensScanSuOnce()
    {
        var qr = await new HttpClient().GetStringAsync("https://login.company.example/");
        Assert.Matches($"SetUUID\\('{qr[35..]}'\\)\ntoast: Scan succeeded\n(.*\n)*(toast: This QR code has expired\n(.*\n)*){{2}}", Run(Camera(qr) + "start ScanActivity\nstart ScanActivity\n" + Camera(qr[..35]) + "start ScanActivity\n"));
    }

    [Fact]
    public void OtherQrIsInvalidUnlessAPageAsksForIt() =>
        Assert.Matches("(toast: This is not a valid QR code\n(.*\n)*){2}js: cb\\('https://example.org/x'\\)\n", Run(Camera("https://login.company.example/x") + "start ScanActivity\n" + Camera("https://example.org/x")
            + "start ScanActivity\nstart OtherWebActivity url=file:///android_asset/HTML/bcSuccess.html\nstart ScanActivity type=1 yes=cb\n"));

    [Fact]
    public void NoPictureCancelsAndTheButtonCloses() => Assert.Matches("toast: Scan cancelled\n(.*\n)*finish: ScanActivity\n$", Run("camera\nstart ScanActivity\ntap btnCancel\n"));
}
