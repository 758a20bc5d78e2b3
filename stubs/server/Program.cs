// Replacement for the staff location app's web API: `dotnet run --project stubs/server`
// serves http://127.0.0.1:5080 unless --urls says otherwise.
LocationServer.Api.Build(args).Run();
