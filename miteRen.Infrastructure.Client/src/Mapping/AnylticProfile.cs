/*
 * Registers a one-way AutoMapper map from Analytic entities to AnalyticDto, with members matched
 * by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class AnylticProfile: Profile
    {
        public AnylticProfile() 
        {
            CreateMap<Analytic, AnalyticDto>();
        }
    }
}
