// Stand-in for Plugin.Permissions: permission states set by an Allow/Deny prompt and remembered in memory.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Location }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    class PermissionsImplementation : IPermissions
    {
        readonly Dictionary<Permission, PermissionStatus> states = new Dictionary<Permission, PermissionStatus>();

        Application owner;

        /// <summary>The answers belong to the app that got them; a new app starts unasked.</summary>
        PermissionStatus Status(Permission permission)
        {
            if (owner != Application.Current)
            {
                states.Clear();
                owner = Application.Current;
            }
            return states.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Status(permission));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) =>
            Task.FromResult(Status(permission) == PermissionStatus.Denied);

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                var status = Status(permission);
                if (status != PermissionStatus.Granted && permission != Permission.Unknown)
                {
                    var name = permission.ToString().ToLowerInvariant();
                    // The question is an in-app alert through DisplayAlert, not a system dialog as
                    // in Plugin.Permissions, so it needs Application.Current.MainPage set and
                    // shows among the page's alerts.
                    var allow = await Application.Current.MainPage.DisplayAlert(
                        "Allow access to " + name + "?", "The app asks to use this device's " + name + ".", "Allow", "Deny");
                    status = states[permission] = allow ? PermissionStatus.Granted : PermissionStatus.Denied;
                }
                results[permission] = status;
            }
            return results;
        }
    }
}
