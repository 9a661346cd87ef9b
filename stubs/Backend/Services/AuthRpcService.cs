// Stand-in for the back end's device registration and sign-in (AuthRpc). The licence check always
// refuses: this stand-in is no licence server.
using Grpc.Core;
using miteRen.gRPC.Protos;
using ProtoStatus = miteRen.gRPC.Protos.Status;

namespace Backend.Services;

public sealed class AuthRpcService(Store store) : AuthRpc.AuthRpcBase
{
    /// <summary>Message the client reads as "premise not found" on a failed login.</summary>
    public const string PremiseNotFound = "Ne najdem prodajnega mesta!";

    public override Task<RegisterDeviceResponse> RegisterDevice(RegisterDeviceRequest request, ServerCallContext context)
    {
        var device = store.Seed.Devices.FirstOrDefault(d => string.Equals(d.ServerID, request.ServerID, StringComparison.OrdinalIgnoreCase));
        if (device == null || string.IsNullOrEmpty(request.ClientID))
            return Task.FromResult(Failed($"Unknown server ID '{request.ServerID}'."));
        Register(request.ClientID, device);
        return Task.FromResult(Response(device));
    }

    public override Task<RegisterDeviceResponse> GetRegisteredDevice(GetRegisteredDeviceRequest request, ServerCallContext context)
    {
        var device = RegisteredDevice(request.ClientID, request.CompanyId, request.BusinessPremiseId, request.ElectronicDeviceId);
        return Task.FromResult(device == null ? Failed("The device is not registered.") : Response(device));
    }

    public override Task<RegisterDeviceResponse> FixRegistration(FixRegistrationRequest request, ServerCallContext context)
    {
        var device = store.Seed.Devices.FirstOrDefault(d => d.CompanyID == request.CompanyId
            && d.BusinessPremiseID == request.BusinessPremiseId && d.ElectronicDeviceID == request.ElectronicDeviceId);
        if (device == null || string.IsNullOrEmpty(request.ClientID))
            return Task.FromResult(Failed(PremiseNotFound));
        Register(request.ClientID, device);
        return Task.FromResult(Response(device));
    }

    public override Task<AuthLoginResponse> Login(AuthLoginRequest request, ServerCallContext context)
    {
        var registration = RegistrationOf(request.ClientID, request.CompanyID, request.BusinessPremiseID, request.ElectronicDeviceID);
        if (registration == null)
            return Task.FromResult(new AuthLoginResponse { Status = new ProtoStatus { Success = false, Message = PremiseNotFound } });
        return Task.FromResult(new AuthLoginResponse { Status = new ProtoStatus { Success = true }, APIKey = registration.ApiKey });
    }

    /// <summary>Compatible when the version the client sends with every call is not older than the seed's minimum.</summary>
    public override Task<GetCompatibilityResponse> GetCompatibility(GetCompatibilityRequest request, ServerCallContext context)
        => Task.FromResult(new GetCompatibilityResponse { Compatible = store.Seed.Compatible(context.RequestHeaders.GetValue("clientversion") ?? "") });

    public override Task<SetClientVersionResponse> SetClientVersion(SetClientVersionRequest request, ServerCallContext context)
    {
        var found = store.Change(d =>
        {
            var registration = d.Registrations.FirstOrDefault(r => r.ClientID == request.ClientId);
            if (registration == null)
                return false;
            registration.ClientVersion = request.Version;
            registration.LastInvoiceYear = request.LastInvoiceYear;
            registration.LastInvoiceNumber = request.LastInvoceNumber;
            return true;
        });
        return Task.FromResult(new SetClientVersionResponse { Success = found });
    }

    public override Task<CheckLicenseResponse> CheckLicense(CheckLicenseRequest request, ServerCallContext context)
        => throw new RpcException(new Grpc.Core.Status(StatusCode.PermissionDenied, "The licence is refused."));

    private void Register(string clientId, SeedDevice device) => store.Change(d =>
    {
        // A client holds one registration per device (a program may register devices of several companies).
        d.Registrations.RemoveAll(r => r.ClientID == clientId && r.ServerID == device.ServerID);
        d.Registrations.Add(new Registration { ClientID = clientId, ServerID = device.ServerID, ApiKey = Guid.NewGuid().ToString("N") });
        return true;
    });

    private SeedDevice? RegisteredDevice(string clientId, string companyId, string businessPremiseId, string electronicDeviceId)
    {
        var serverId = RegistrationOf(clientId, companyId, businessPremiseId, electronicDeviceId)?.ServerID;
        return store.Seed.Devices.FirstOrDefault(d => d.ServerID == serverId);
    }

    /// <summary>The client's registration of the seed device with that company, premise and device.</summary>
    private Registration? RegistrationOf(string clientId, string companyId, string businessPremiseId, string electronicDeviceId)
    {
        var serverIds = store.Seed.Devices.Where(d => d.CompanyID == companyId && d.BusinessPremiseID == businessPremiseId
            && d.ElectronicDeviceID == electronicDeviceId).Select(d => d.ServerID).ToList();
        return store.Read(d => d.Registrations.FirstOrDefault(r => r.ClientID == clientId && serverIds.Contains(r.ServerID)));
    }

    private static RegisterDeviceResponse Failed(string message)
        => new() { Status = new ProtoStatus { Success = false, Message = message } };

    private static RegisterDeviceResponse Response(SeedDevice d) => new()
    {
        Status = new ProtoStatus { Success = true },
        CompanyID = d.CompanyID,
        CompanyName = d.CompanyName,
        CompanyVAT = d.CompanyVAT,
        BusinessPremiseID = d.BusinessPremiseID,
        ElectronicDeviceID = d.ElectronicDeviceID,
        PosDeviceName = d.Name,
        WarehouseCode = d.WarehouseCode,
        WarehouseName = d.WarehouseName,
        RegisterId = d.RegisterId,
        DefaultPriceSegment = d.DefaultPriceSegment,
        BranchOffice = d.BranchOffice,
    };
}
