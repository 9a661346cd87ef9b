namespace miteRen.Common.DTOs.CustomerDisplay
{
    /// <summary>
    ///     Aktuelan content display-a potrošača (BackOffice → Shop).
    /// </summary>
    public sealed class CustomerDisplaySettingsDto
    {
        public bool Enabled { get; set; }

        public CustomerDisplayMode Mode { get; set; } = CustomerDisplayMode.None;

        /// <summary>
        /// Monoton broj verzije; osvežava se pri svakom SendSettings.
        /// </summary>
        public long Revision { get; set; }

        /// <summary>
        /// Samo za Receipt: None, Left, Right.
        /// </summary>
        public CustomerDisplayReceiptSide ReceiptSide { get; set; } = CustomerDisplayReceiptSide.None;

        /// <summary>
        /// Samo za Receipt: procenat širine poslovne strane od 20 do 80.
        /// </summary>
        public int ReceiptWidthPercent { get; set; } = 33;

        /// <summary>
        /// Lista aseta (upload ili URL).
        /// </summary>
        public List<CustomerDisplayItemDto> Items { get; set; } = [];

        /// <summary>
        /// HTML url ili upload ili plain text sadržaj za mode = Html
        /// </summary>
        public CustomerDisplayItemDto? Html { get; set; }
    }

    /// <summary>
    ///     Manifest smešten unutar konfiguracionog paketa.
    /// </summary>
    public sealed class CustomerDisplayManifestDto
    {
        /// <summary>
        /// A manifest written with a different format version can be detected by comparing against
        /// this value.
        /// </summary>
        public const int CurrentFormatVersion = 1;

        public int FormatVersion { get; set; } = CurrentFormatVersion;

        public long Revision { get; set; }

        public CustomerDisplayMode Mode { get; set; }

        public CustomerDisplayReceiptSide ReceiptSide { get; set; }

        /// <summary>
        /// Defaults to 33, matching the settings DTO, within the 20–80 range stated there.
        /// </summary>
        public int ReceiptWidthPercent { get; set; } = 33;

        public List<CustomerDisplayItemDto> Items { get; set; } = [];
    }

    /// <summary>
    /// Helper za serijalizovanje konfiguracije, paritetno u karakterizih i slajdovima
    /// </summary>
    public sealed class CustomerDisplayItemDto
    {
        /// <summary>
        /// Each new instance gets a new 32-character hex id; ToManifestItem copies the existing id
        /// instead of making one.
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString("N");

        public CustomerDisplayContentType Type { get; set; }

        public CustomerDisplaySourceType Source { get; set; }

        /// <summary>
        /// Relativna putanja u ZIP-u / lokalni keš
        /// </summary>
        public string? PackagePath { get; set; }

        /// <summary>
        /// Izvorni URL (za HTML ako je URL)
        /// </summary>
        public string? Url { get; set; }

        /// <summary>
        /// Ime fajla kao je uploadovan
        /// </summary>
        public string? OriginalFileName { get; set; }

        public string? ContentType { get; set; }

        /// <summary>
        /// Length and Sha256 describe the file content and can be used to check it.
        /// </summary>
        public long Length { get; set; }

        public string? Sha256 { get; set; }

        /// <summary>
        /// Sortiranje koMPletno lokalno za uređaj
        /// </summary>
        public int SortOrder { get; set; }

        /// <summary>
        /// Samo Image: trajanje prikaza u sekundama
        /// </summary>
        public int ImageDurationSeconds { get; set; } = 10;

        /// <summary>
        /// Samo Video: da li se pušta audio
        /// </summary>
        public bool PlayAudio { get; set; }

        /// <summary>
        /// Opcioni storage broj kod backenda... privremeno nije u upotrebi..
        /// </summary>
        public string? StorageKey { get; set; }

        /// <summary>
        /// Stvarni url/slikan src za http, data url za string html... 
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public string? ResolvedUrl { get; set; }

        /// <summary>
        /// Makes a copy for the manifest without StorageKey and ResolvedUrl; when packagePath is
        /// null, the current PackagePath is kept.
        /// </summary>
        public CustomerDisplayItemDto ToManifestItem(string? packagePath = null)
        {
            return new CustomerDisplayItemDto
            {
                Id = Id,
                Type = Type,
                Source = Source,
                PackagePath = packagePath ?? PackagePath,
                Url = Url,
                OriginalFileName = OriginalFileName,
                ContentType = ContentType,
                Length = Length,
                Sha256 = Sha256,
                SortOrder = SortOrder,
                ImageDurationSeconds = ImageDurationSeconds,
                PlayAudio = PlayAudio
            };
        }
    }

    /// <summary>
    ///     Metadata prethodnog paketa za dohvat promene iz beka
    /// </summary>
    /// <remarks>
    ///     Razlog za postavljanje intervala sihnronizacije je da ne bi napravili ogroman broj snimaka iz bekenda sa pomocnih kasa
    /// </remarks>
    public sealed class CustomerDisplayPackageInfoDto
    {
        /// <summary>
        /// Used as the default for SynchronizationIntervalMinutes.
        /// </summary>
        public const int DefaultSynchronizationIntervalMinutes = 15;

        public string Sha256 { get; set; } = string.Empty;

        public long Length { get; set; }

        /// <summary>
        /// Revision koji backend ima, da se ne bi svaki put nanovo skidao sa interneta i paketi snimalei..
        /// </summary>
        public long Revision { get; set; }

        public bool Enabled { get; set; }

        public int SynchronizationIntervalMinutes { get; set; } = DefaultSynchronizationIntervalMinutes;
    }
}
