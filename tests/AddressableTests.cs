/*
 * Loads addressable assets from the engine's in-memory table, where each entry has a download size
 * and an optional label. Host.Run drives the loading coroutines for a fixed number of frames, and
 * results come back only through the success, progress, status and error callbacks. The tests also
 * cover handle counts, the label rule for game tags, the label cache and byte formatting.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class AddressableTests
{
    static GameObject Prefab(string name) => Engine.MakePrefab(new GameObject(name));

    [Fact]
    public void LoadAssetDownloadsLoadsAndReportsItsProgress()
    {
        Host.Start();
        GameObject asset = Prefab("Cubo");
        Engine.AddAddressable("Testes/Cubo", asset, 10);
        var statuses = new List<string>();
        float progress = 0;
        GameObject loaded = null;

        // The positional callbacks are success, progress and status. Host.Run's ten frames have to
        // cover the whole download and load before the assertions run.
        Host.Run(AddressableGameDownloader.LoadAsset<GameObject>("Testes/Cubo", a => loaded = a, p => progress = p, statuses.Add));

        Assert.Same(asset, loaded);
        Assert.Equal(1f, progress);
        // The statuses come in this fixed order, and the download message carries the 10 bytes
        // given at registration.
        Assert.Equal(new[] { "Verificando conteúdo...", "Baixando 10 bytes", "Carregando conteúdo...", "Conteúdo carregado." }, statuses);
    }

    [Fact]
    public void UnknownAddressFailsThroughOnErrorWithoutSuccess()
    {
        Host.Start();
        string error = null;
        bool succeeded = false;

        // onError is passed by name, so progress and status keep their defaults. For an unknown
        // address the success callback must not fire at all.
        Host.Run(AddressableGameDownloader.LoadAsset<GameObject>("Testes/Nada", a => succeeded = true, onError: e => error = e));

        Assert.False(succeeded);
        Assert.Equal("Não foi possível localizar o Addressable: Testes/Nada", error);
    }

    [Fact]
    public void LoadingAgainReleasesTheEarlierHandleAndReleaseFreesThem()
    {
        Host.Start();
        Engine.AddAddressable("Testes/A", Prefab("A"), 0);
        Engine.AddAddressable("Testes/B", Prefab("B"), 0);

        Host.Run(AddressableGameDownloader.LoadAsset<GameObject>("Testes/A", a => { }));
        // This is the same address in lower case. The count staying at 1 shows that it reached the
        // same entry and that the earlier handle was released before the new one was held.
        Host.Run(AddressableGameDownloader.LoadAsset<GameObject>("testes/a", a => { }));
        Assert.Equal(1, Engine.AddressableLoads("Testes/A"));

        // Release takes the address and brings its count to zero. ReleaseAll below does the same
        // for both A and B at once.
        AddressableGameDownloader.Release("Testes/A");
        Assert.Equal(0, Engine.AddressableLoads("Testes/A"));

        Host.Run(AddressableGameDownloader.LoadAsset<GameObject>("Testes/A", a => { }));
        Host.Run(AddressableGameDownloader.LoadAsset<GameObject>("Testes/B", a => { }));
        AddressableGameDownloader.ReleaseAll();
        Assert.Equal(0, Engine.AddressableLoads("Testes/A") + Engine.AddressableLoads("Testes/B"));
    }

    [Fact]
    public void ExistsAnswersForKnownAndUnknownAddresses()
    {
        Host.Start();
        Engine.AddAddressable("Testes/Existe", Prefab("Existe"), 0);
        var answers = new List<bool>();

        Host.Run(AddressableGameDownloader.Exists("Testes/Existe", answers.Add));
        Host.Run(AddressableGameDownloader.Exists("Testes/Nada", answers.Add));

        Assert.Equal(new[] { true, false }, answers);
    }

    [Fact]
    public void LabelComesFromTheTagsFirstSegment()
    {
        // The label is the tag's first segment in lower case with a jogo_ prefix, so Math/Level1
        // gives jogo_math. The backslash form shows that separators at both ends are ignored, and
        // an empty tag gives an empty label, not a bare prefix.
        Assert.Equal("jogo_math", JogosAddressableDownloader.GetLabelFromTag("Math/Level1"));
        Assert.Equal("jogo_math", JogosAddressableDownloader.GetLabelFromTag("\\Math\\"));
        Assert.Equal("", JogosAddressableDownloader.GetLabelFromTag(""));
    }

    [Fact]
    public void DownloadGameIfExistsSucceedsWithoutALabelAndCachesALabelsBytes()
    {
        Host.Start();
        Engine.AddAddressable("Games/Xadrez/Info", Prefab("Info"), 4096, "jogo_xadrez");
        var statuses = new List<string>();
        int successes = 0;

        // Damas/1 maps to jogo_damas, and nothing is registered under that label. The only status
        // is therefore the nothing-to-download one, and onSuccess still fires.
        Host.Run(JogosAddressableDownloader.DownloadGameIfExists("Damas/1", onStatus: statuses.Add, onSuccess: () => successes++));
        Assert.Equal(new[] { "Sem conteúdo adicional para baixar." }, statuses);

        statuses.Clear();
        // Xadrez/1 maps to jogo_xadrez, whose 4096 bytes are shown as 4096 / 1024 = 4.00 KB.
        Host.Run(JogosAddressableDownloader.DownloadGameIfExists("Xadrez/1", onStatus: statuses.Add, onSuccess: () => successes++));
        Assert.Contains("Baixando recursos do jogo: 4.00 KB", statuses);
        Assert.Contains("Recursos adicionais baixados.", statuses);

        // Xadrez/2 has the same first segment, so it hits the label that was just downloaded and
        // reports the cache message. All three calls count as successes.
        Host.Run(JogosAddressableDownloader.DownloadGameIfExists("Xadrez/2", onStatus: statuses.Add, onSuccess: () => successes++));
        Assert.Contains("Conteúdo adicional já está no cache.", statuses);
        Assert.Equal(3, successes);
    }

    [Fact]
    public void FormatBytesPicksEachUnit()
    {
        // Setting the invariant culture makes the decimal separator a point on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("1023 bytes", JogosAddressableDownloader.FormatBytes(1023));
        // Values below 1024 stay in bytes. 2048 / 1024 = 2.00 KB, 1572864 / 1048576 = 1.50 MB and
        // 3221225472 / 1073741824 = 3.00 GB, each with two decimals.
        Assert.Equal("2.00 KB", JogosAddressableDownloader.FormatBytes(2048));
        Assert.Equal("1.50 MB", JogosAddressableDownloader.FormatBytes(1572864));
        Assert.Equal("3.00 GB", JogosAddressableDownloader.FormatBytes(3221225472));
    }
}
