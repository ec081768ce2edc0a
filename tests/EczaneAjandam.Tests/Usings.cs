global using EczaneAjandam.Domain.Enums;
