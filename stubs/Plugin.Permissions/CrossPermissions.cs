// Stand-in for Plugin.Permissions (not served here): the phone's permission prompt reads its answer as the
// next line; a permission once granted stays granted for the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Storage }
    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();
        readonly HashSet<Permission> granted = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Unknown);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                Console.WriteLine($"permissão: permitir {p}? [s/n]");
                var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
                Console.WriteLine("< " + answer);
                if (answer == "s" || answer == "sim") granted.Add(p);
                result[p] = granted.Contains(p) ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
            return Task.FromResult(result);
        }
    }
}
