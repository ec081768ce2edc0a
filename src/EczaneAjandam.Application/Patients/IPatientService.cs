/*
 * Declares patient create, update, delete and lookup, a search whose term may be null, and a
 * national-id existence check.
 */
using System.Linq.Expressions;
using EczaneAjandam.Application.Abstractions;
using EczaneAjandam.Application.Settings;
using EczaneAjandam.Core.Results;
using EczaneAjandam.Domain.Entities;

namespace EczaneAjandam.Application.Patients;

public interface IPatientService
{
    Task<Result<Guid>> CreateAsync(PatientInput input, CancellationToken ct = default);
    Task<Result> UpdateAsync(Guid id, PatientInput input, CancellationToken ct = default);
    Task<Result> DeleteAsync(Guid id, CancellationToken ct = default);
    Task<Patient?> GetAsync(Guid id, CancellationToken ct = default);
    Task<IReadOnlyList<Patient>> SearchAsync(string? term, CancellationToken ct = default);
    /// <summary>
    /// The nullable excludeId lets the check leave one patient out, as an edit of that same patient
    /// needs; null leaves none out.
    /// </summary>
    Task<bool> NationalIdExistsAsync(string nationalId, Guid? excludeId, CancellationToken ct = default);
}
