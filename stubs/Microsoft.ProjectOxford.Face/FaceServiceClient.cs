// Stand-in for Microsoft.ProjectOxford.Face (a face sign-in service, not rebuilt): it finds one face in any
// photo and recognises nobody.
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.ProjectOxford.Face.Contract;

namespace Microsoft.ProjectOxford.Face.Contract
{
    /// <summary>
    /// Unlike the Face API, any stream gives one new face id, and identification returns no
    /// candidates.
    /// </summary>
    public class Face { public string FaceId { get; set; } }
    public class Candidate { public string PersonId { get; set; } }
    public class IdentifyResult { public string FaceId { get; set; } public Candidate[] Candidates { get; set; } }
    public class Person { public string PersonId { get; set; } public string UserData { get; set; } }
}

namespace Microsoft.ProjectOxford.Face
{
    public class FaceServiceClient
    {
        public FaceServiceClient(string subscriptionKey) { }

        public Task<Contract.Face[]> DetectAsync(Stream imageStream) =>
            Task.FromResult(new[] { new Contract.Face { FaceId = Guid.NewGuid().ToString() } });

        public Task<IdentifyResult[]> IdentifyAsync(string personGroupId, string[] faceIds) =>
            Task.FromResult(Array.ConvertAll(faceIds, id => new IdentifyResult { FaceId = id, Candidates = new Candidate[0] }));

        public Task<Person> GetPersonAsync(string personGroupId, string personId) =>
            Task.FromResult(new Person { PersonId = personId, UserData = "" });
    }
}
