// Stand-in for Plugin.Permissions (not served here): the phone's permission prompt reads its answer as the
// next line, each time it is asked.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Unlike Plugin.Permissions, status checks always give Unknown, and each request asks on the
    /// console; any answer but s or sim denies.
    /// </summary>
    public enum Permission { Camera, Storage }
    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Unknown);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                Console.WriteLine($"permissão: permitir {p}? [s/n]");
                var answer = Console.ReadLine()?.Trim().ToLowerInvariant();
                Console.WriteLine("< " + answer);
                result[p] = answer == "s" || answer == "sim" ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
            return Task.FromResult(result);
        }
    }
}
