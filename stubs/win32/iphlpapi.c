/* Stand-in for iphlpapi.dll: GetExtendedTcpTable (AF_INET, TCP_TABLE_OWNER_PID_ALL) from /proc/net/tcp. */
#include <dirent.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <arpa/inet.h>
#include <unistd.h>

typedef struct {
    unsigned state, localAddr;
    unsigned char localPort[4];
    unsigned remoteAddr;
    unsigned char remotePort[4];
    int owningPid;
} Row;

/* Linux TCP state (1..11) to MIB_TCP_STATE. */
static const unsigned mib_state[] = { 0, 5, 3, 4, 6, 7, 11, 1, 8, 10, 2, 9 };

static int cmp_rows(const void *a, const void *b)
{
    const Row *x = a, *y = b;
    unsigned ax = ntohl(x->localAddr), ay = ntohl(y->localAddr);
    int px = x->localPort[0] << 8 | x->localPort[1], py = y->localPort[0] << 8 | y->localPort[1];
    if (ax != ay) return ax < ay ? -1 : 1;
    return px - py;
}

static void set_port(unsigned char *p, unsigned port)
{
    p[0] = port >> 8;
    p[1] = port & 0xff;
    p[2] = p[3] = 0;
}

/* Fill owningPid by matching socket inodes against the /proc/<pid>/fd links. */
static void find_owners(Row *rows, unsigned long *inodes, int n)
{
    DIR *proc = opendir("/proc"), *fds;
    struct dirent *pe, *fe;
    char path[300], link[64];
    unsigned long ino;
    int i, len;
    if (!proc) return;
    while ((pe = readdir(proc))) {
        int pid = atoi(pe->d_name);
        if (pid <= 0) continue;
        snprintf(path, sizeof path, "/proc/%d/fd", pid);
        if (!(fds = opendir(path))) continue;
        while ((fe = readdir(fds))) {
            snprintf(path, sizeof path, "/proc/%d/fd/%s", pid, fe->d_name);
            if ((len = readlink(path, link, sizeof link - 1)) <= 0) continue;
            link[len] = 0;
            if (sscanf(link, "socket:[%lu]", &ino) != 1) continue;
            for (i = 0; i < n; i++)
                if (inodes[i] == ino) rows[i].owningPid = pid;
        }
        closedir(fds);
    }
    closedir(proc);
}

unsigned GetExtendedTcpTable(void *table, int *size, int sort, int af, int tableClass, unsigned reserved)
{
    char line[512];
    Row *rows = NULL;
    unsigned long *inodes = NULL, ino;
    unsigned la, lp, ra, rp, st;
    int n = 0, cap = 0, need;
    FILE *f;
    (void)reserved;
    if (af != 2 || tableClass != 5) return 87;
    if (!(f = fopen("/proc/net/tcp", "r"))) return 87;
    fgets(line, sizeof line, f);
    while (fgets(line, sizeof line, f)) {
        if (sscanf(line, " %*d: %x:%x %x:%x %x %*x:%*x %*x:%*x %*x %*u %*u %lu",
                   &la, &lp, &ra, &rp, &st, &ino) != 6) continue;
        if (n == cap) {
            cap = cap ? cap * 2 : 64;
            rows = realloc(rows, cap * sizeof *rows);
            inodes = realloc(inodes, cap * sizeof *inodes);
        }
        rows[n].state = st < 12 ? mib_state[st] : 0;
        rows[n].localAddr = la;
        rows[n].remoteAddr = ra;
        set_port(rows[n].localPort, lp);
        set_port(rows[n].remotePort, rp);
        rows[n].owningPid = 0;
        inodes[n++] = ino;
    }
    fclose(f);
    need = 4 + n * (int)sizeof(Row);
    if (!table || *size < need) {
        *size = need;
        free(rows);
        free(inodes);
        return 122;
    }
    find_owners(rows, inodes, n);
    if (sort) qsort(rows, n, sizeof *rows, cmp_rows);
    *(unsigned *)table = n;
    memcpy((char *)table + 4, rows, n * sizeof(Row));
    *size = need;
    free(rows);
    free(inodes);
    return 0;
}
