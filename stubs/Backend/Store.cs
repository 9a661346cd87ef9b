// Stand-in for the back end's database: keeps what the client sends (registered devices, invoices,
// delivery notes, register entries, parameters, tile schemas, vouchers, gift cards)
// in one JSON file, and reads the company, devices and warehouses from the seed file.
using System.Text.Json;

namespace Backend;

public sealed class SeedDevice
{
    public string ServerID { get; set; } = "";
    public string CompanyID { get; set; } = "";
    public string CompanyName { get; set; } = "";
    public string CompanyVAT { get; set; } = "";
    public string BusinessPremiseID { get; set; } = "";
    public string ElectronicDeviceID { get; set; } = "";
    public string Name { get; set; } = "";
    public string WarehouseCode { get; set; } = "";
    public string WarehouseName { get; set; } = "";
    public string RegisterId { get; set; } = "";
    public string DefaultPriceSegment { get; set; } = "";
    public string BranchOffice { get; set; } = "";
}

public sealed class SeedWarehouse
{
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
}

public sealed class Seed
{
    public List<SeedDevice> Devices { get; set; } = [];
    public List<SeedWarehouse> Warehouses { get; set; } = [];
    /// <summary>Rows of the code table the devices download, by the name of the code-table context's set.</summary>
    public JsonElement CodeTable { get; set; }
    /// <summary>Customers, each in the shape of the LegalPersonsSearchItem message.</summary>
    public List<JsonElement> LegalPersons { get; set; } = [];
    /// <summary>Stock (InventoryResponse), batch and serial numbers, vouchers, loyalty cards and business
    /// directory entries, each in the shape of its message; gift cards issued (GiftCardDto JSON).</summary>
    public List<JsonElement> Inventory { get; set; } = [];
    public List<JsonElement> Batches { get; set; } = [];
    public List<JsonElement> SerialNumbers { get; set; } = [];
    public List<JsonElement> Vouchers { get; set; } = [];
    public List<JsonElement> GiftCards { get; set; } = [];
    public List<JsonElement> LoyalityCards { get; set; } = [];
    public List<JsonElement> BusinessDirectory { get; set; } = [];
    /// <summary>Customers' advances, each an AdvanceItem message with the customer's CustomerId.</summary>
    public List<JsonElement> Advances { get; set; } = [];
    /// <summary>Proforma invoices to copy lines from, each in the InvoiceDto shape with its Items.</summary>
    public List<JsonElement> ProformaInvoices { get; set; } = [];
    /// <summary>The oldest client version ("year.month.day.sequence") the back end works with.</summary>
    public string MinimumClientVersion { get; set; } = "";

    /// <summary>Whether a client version ("year.month.day.sequence") is not older than MinimumClientVersion.</summary>
    public bool Compatible(string clientVersion)
    {
        static IEnumerable<int> Parts(string version)
        {
            var parts = version.Split('.');
            return Enumerable.Range(0, 4).Select(i => i < parts.Length && int.TryParse(parts[i], out var n) ? n : 0);
        }
        return Parts(clientVersion).Zip(Parts(MinimumClientVersion)).Select(p => p.First.CompareTo(p.Second)).FirstOrDefault(c => c != 0) >= 0;
    }

    /// <summary>Reads seed entries written with the message's field names into that message.</summary>
    public static List<T> Messages<T>(List<JsonElement> entries) where T : Google.Protobuf.IMessage, new()
        => entries.Select(e => new Google.Protobuf.JsonParser(Google.Protobuf.JsonParser.Settings.Default.WithIgnoreUnknownFields(true))
            .Parse<T>(e.GetRawText())).ToList();
}

/// <summary>A device that registered: its client id, the seed device it took and its sign-in key.</summary>
public sealed class Registration
{
    public string ClientID { get; set; } = "";
    public string ServerID { get; set; } = "";
    public string ApiKey { get; set; } = "";
    public string ClientVersion { get; set; } = "";
    public int LastInvoiceYear { get; set; }
    public string LastInvoiceNumber { get; set; } = "";
    public string WarehouseCode { get; set; } = "";
}

public sealed class StoreData
{
    public List<Registration> Registrations { get; set; } = [];
    /// <summary>Invoices as the client serialized them (InvoiceDto JSON), with the number the back end gave.</summary>
    public List<string> Invoices { get; set; } = [];
    public List<string> DeliveryNotes { get; set; } = [];
    /// <summary>Delivery notes open for editing: "backend id/year" and the sign-in key of the device editing it.</summary>
    public Dictionary<string, string> DeliveryNoteEditors { get; set; } = [];
    public List<string> RegisterEntries { get; set; } = [];
    /// <summary>Parameters (ParameterMessage JSON) and tile schemas (TileSchemaRequest JSON) the devices saved.</summary>
    public List<string> Parameters { get; set; } = [];
    public List<string> TileSchemas { get; set; } = [];
    /// <summary>Vouchers (Voucher JSON) and gift cards (GiftCardDto JSON), both first taken from the seed.</summary>
    public List<string>? Vouchers { get; set; }
    public List<string>? GiftCards { get; set; }
}

public sealed class Store
{
    private readonly object gate = new();
    private readonly string dataFile;
    private readonly StoreData data;

    public Seed Seed { get; }

    /// <summary>The folder the store keeps its files in (also the installer/ folder VersionRpc serves).</summary>
    public string DataDirectory { get; }

    public Store(string seedFile, string dataDirectory)
    {
        DataDirectory = dataDirectory;
        Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile)) ?? new Seed();
        Directory.CreateDirectory(dataDirectory);
        dataFile = Path.Combine(dataDirectory, "backend-data.json");
        data = File.Exists(dataFile)
            ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(dataFile)) ?? new StoreData()
            : new StoreData();
        data.Vouchers ??= Seed.Vouchers.Select(v => v.GetRawText()).ToList();
        data.GiftCards ??= Seed.GiftCards.Select(c => c.GetRawText()).ToList();
    }

    /// <summary>Runs a change under the store's lock and writes the file afterwards.</summary>
    public T Change<T>(Func<StoreData, T> change)
    {
        lock (gate)
        {
            var result = change(data);
            File.WriteAllText(dataFile, JsonSerializer.Serialize(data));
            return result;
        }
    }

    /// <summary>The registration whose sign-in key the call carries as "Authorization: Bearer KEY".</summary>
    public Registration? RegistrationOf(Grpc.Core.ServerCallContext context)
    {
        var key = context.RequestHeaders.GetValue("authorization")?.Replace("Bearer ", "", StringComparison.OrdinalIgnoreCase).Trim();
        return Read(d => d.Registrations.FirstOrDefault(r => r.ApiKey == key));
    }

    public SeedDevice? DeviceOf(Grpc.Core.ServerCallContext context)
    {
        var registration = RegistrationOf(context);
        return Seed.Devices.FirstOrDefault(d => d.ServerID == registration?.ServerID);
    }

    public T Read<T>(Func<StoreData, T> read)
    {
        lock (gate)
            return read(data);
    }
}
