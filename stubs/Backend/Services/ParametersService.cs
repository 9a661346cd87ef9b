// Stand-in for the back end's settings (ParametersRpc): keeps the parameters the devices save and
// hands a device those of its company, premise and device.
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class ParametersService(Store store) : ParametersRpc.ParametersRpcBase
{
    public override Task<ParameterResponse> SaveParameter(ParameterRequest request, ServerCallContext context)
        => Save(request.Id, request.Name, request.Value, request.CompanyId, request.ElectronicDeviceId, request.BuisnessPremiseId, request.UserId, request.ViewMode);

    public override Task<ParameterResponse> SaveViewParameter(ViewParameterRequest request, ServerCallContext context)
        => Save(request.Id, request.Name, request.Value, request.CompanyId, request.ElectronicDeviceId, request.BuisnessPremiseId, request.UserId, request.ViewMode);

    /// <summary>The company's parameters that hold for every premise and device, or for the asking ones.</summary>
    public override Task<RefreshParametersResponse> RefreshParameters(RefreshParametersRequest request, ServerCallContext context)
    {
        var response = new RefreshParametersResponse { Status = true };
        response.Param.AddRange(store.Read(d => d.Parameters.Select(ParameterMessage.Parser.ParseJson).ToList())
            .Where(p => p.BackendCompanyId == request.CompanyId
                && (p.BuisnessPremiseId.Length == 0 || p.BuisnessPremiseId == request.BuisnessPremiseId)
                && (p.ElectronicDeviceId.Length == 0 || p.ElectronicDeviceId == request.ElectronicDeviceId)));
        return Task.FromResult(response);
    }

    private Task<ParameterResponse> Save(string id, string name, string value, string companyId, string deviceId, string premiseId, string userId, int viewMode)
    {
        var parameter = new ParameterMessage
        {
            Id = id, Name = name, Value = value, BackendCompanyId = companyId, ElectronicDeviceId = deviceId,
            BuisnessPremiseId = premiseId, UserId = userId, ViewMode = viewMode,
        };
        store.Change(d =>
        {
            Put(d, parameter);
            return true;
        });
        return Task.FromResult(new ParameterResponse { Status = true });
    }

    /// <summary>Replaces the stored parameter with the same Id, or adds it.</summary>
    internal static void Put(StoreData data, ParameterMessage parameter)
    {
        data.Parameters.RemoveAll(p => ParameterMessage.Parser.ParseJson(p).Id == parameter.Id);
        data.Parameters.Add(JsonFormatter.Default.Format(parameter));
    }
}
