/*
 * Reads every clerk row through a newly created database context and returns them as ClerkDto
 * objects inside a successful Result.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Clerk.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public class ClerkService : IClerkService
{
	public ClerkService(IPosDbContextFactory dbFactory, IMapper mapper)
	{
		DbFactory = dbFactory;
		Mapper = mapper;
	}

	public IPosDbContextFactory DbFactory { get; }

	public IMapper Mapper { get; }

	public async Task<Result<List<Common.DTOs.ClerkDto>>> GetClerks(GetClerksQuery request, CancellationToken cancellationToken = default)
	{
		// Each call gets its own context, disposed when the method returns, so calls share no
		// tracked state.
		await using var db = await DbFactory.CreateDbContextAsync();

		// ProjectTo turns the mapping into the database query, so only mapped columns are read;
		// the cancellation token is passed only here.
		var clerks = await Mapper.ProjectTo<Common.DTOs.ClerkDto>(db.Clerks).ToListAsync(cancellationToken);

		return Result<List<Common.DTOs.ClerkDto>>.Success(clerks);
	}
}
