/*
 * The outcome of a service call: success, or failure with an Error whose message the screens show.
 * Result<T> carries the value of a successful call.
 */
namespace EczaneAjandam.Core.Results;

public sealed record Error(string Code, string Message)
{
    public static Error Genel(string message) => new("Genel", message);
    public static Error Dogrulama(string message) => new("Dogrulama", message);
    public static Error Bulunamadi(string message) => new("Bulunamadi", message);
}

public class Result
{
    protected Result(Error? error) => ErrorOrNull = error;

    private Error? ErrorOrNull { get; }

    public bool IsSuccess => ErrorOrNull is null;
    public bool IsFailure => !IsSuccess;

    public Error Error => ErrorOrNull ?? throw new InvalidOperationException("Başarılı sonucun hatası yoktur.");

    public static Result Basarili() => new(null);
    public static Result<T> Basarili<T>(T value) => new(value, null);
    public static Result Basarisiz(Error error) => new(error);
    public static Result<T> Basarisiz<T>(Error error) => new(default, error);
}

public sealed class Result<T> : Result
{
    private readonly T? _value;

    internal Result(T? value, Error? error) : base(error) => _value = value;

    public T Value => IsSuccess ? _value! : throw new InvalidOperationException(Error.Message);
}
