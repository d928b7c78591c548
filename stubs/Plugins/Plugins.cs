// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity) and Plugin.Permissions: the members the app calls.
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        // The machine's own network interfaces answer, as the phone's would.
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Phone }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        // A desktop has no runtime permission to ask for: the phone is granted.
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(permission == Permission.Phone ? PermissionStatus.Granted : PermissionStatus.Unknown);

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
                results[permission] = await CheckPermissionStatusAsync(permission);
            return results;
        }
    }
}
