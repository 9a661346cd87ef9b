using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Infrastructure.Client.Services
{

    public partial class RegisterService : IRegisterService
    {
    }
}
