#!/usr/bin/env python3
"""Stand-ins for what the User Utility talks to, each working from its own JSON data file:

  router  the home router (a device): its SOAP parental-control service
  web     the PririRen web service: user accounts per parent device ID
  update  the update server: compares the program's version with its latest and minimum

Usage: standins.py router|web|update HOST PORT DATAFILE
Each request reads the data file again; the router writes its changes back to it.
"""
import json
import re
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

KIND, HOST, PORT, DATA = sys.argv[1], sys.argv[2], int(sys.argv[3]), sys.argv[4]


def load():
    with open(DATA, encoding='utf-8') as f:
        return json.load(f)


def save(data):
    with open(DATA, 'w', encoding='utf-8') as f:
        json.dump(data, f, indent=2)


def router(action, args):
    """Answers one SOAP action: (response code, {element: value})."""
    data = load()
    devices = data['device_ids']
    if action == 'Authenticate':
        ok = args.get('NewUsername') == data['admin_user'] and args.get('NewPassword') == data['admin_password']
        return (0 if ok else 401), {}
    if action in ('ConfigurationStarted', 'ConfigurationFinished'):
        return 0, {}
    if action == 'GetEnableStatus':
        return 0, {'ParentalControl': '1' if data['parental_controls'] else '0'}
    if action == 'EnableParentalControl':
        data['parental_controls'] = args.get('NewEnable') == '1'
    elif action == 'GetDNSMasqDeviceID':
        return 0, {'NewDeviceID': devices.get(args.get('NewMACAddress'), '')}
    elif action == 'SetDNSMasqDeviceID':
        devices[args.get('NewMACAddress')] = args.get('NewDeviceID')
    elif action == 'DeleteMACAddress':
        devices.pop(args.get('NewMACAddress'), None)
    else:
        return 501, {}
    save(data)
    return 0, {}


def failure(error, message):
    return {'status': 'failure', 'response': None, 'error': error, 'error_message': message}


def success(response):
    return {'status': 'success', 'response': response, 'error': 0, 'error_message': ''}


def web(fields):
    """Answers one web service method: the JSON reply as a dict."""
    if not fields.get('api_key'):
        return failure(4001, 'missing api_key')
    accounts = load()['devices']
    method = fields.get('method')
    if method == 'device_children_get':
        names = [a['name'] for a in accounts.get(fields.get('device_id'), [])]
        return success(names) if names else failure(4012, 'no user accounts for this device')
    if method == 'device_child_user_get':
        for device in accounts.values():
            for account in device:
                if account['child_device_id'] == fields.get('child_device_id'):
                    return success(account['name'])
        return failure(4013, 'unknown child device')
    if method == 'device_child_login':
        for account in accounts.get(fields.get('device_id'), []):
            if account['name'] == fields.get('username') and account['password'] == fields.get('password'):
                return success(account['child_device_id'])
        return failure(4011, 'wrong user name or password')
    return failure(4000, 'unknown method')


def version_key(version):
    """1.0b40 is beta 40 of 1.0, so it comes before 1.0 itself."""
    m = re.match(r'(\d+)\.(\d+)(?:b(\d+))?$', version or '')
    if not m:
        return (0, 0, 0, 0)
    return (int(m.group(1)), int(m.group(2)), 0 if m.group(3) else 1, int(m.group(3) or 0))


def update(query):
    data = load()
    version = version_key(query.get('version'))
    return {'upgrade': version < version_key(data['latest']),
            'force': version < version_key(data['minimum']),
            'version': data['latest'], 'download': data['download']}


class Handler(BaseHTTPRequestHandler):
    def reply(self, body, content_type):
        body = body.encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', content_type)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        query = {k: v[0] for k, v in parse_qs(urlparse(self.path).query).items()}
        self.reply(json.dumps(update(query)), 'application/json')

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0))).decode('utf-8')
        if KIND == 'web':
            fields = {k: v[0] for k, v in parse_qs(body, keep_blank_values=True).items()}
            self.reply(json.dumps(web(fields)), 'application/json')
            return
        action = self.headers.get('SOAPAction', '').strip('"').rpartition('#')[2]
        call = ET.fromstring(body).find('{http://schemas.xmlsoap.org/soap/envelope/}Body')[0]
        code, values = router(action, {e.tag: e.text or '' for e in call})
        elements = ''.join('<%s>%s</%s>' % (k, v, k) for k, v in values.items())
        self.reply('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/'
                   'soap/envelope/"><soap:Body><m:%sResponse xmlns:m="urn:PririRen:service:ParentalControl:1">%s'
                   '</m:%sResponse><ResponseCode>%d</ResponseCode></soap:Body></soap:Envelope>'
                   % (action, elements, action, code), 'text/xml; charset=utf-8')

    def log_message(self, fmt, *args):
        sys.stderr.write('%s %s\n' % (KIND, fmt % args))


if __name__ == '__main__':
    ThreadingHTTPServer((HOST, PORT), Handler).serve_forever()
